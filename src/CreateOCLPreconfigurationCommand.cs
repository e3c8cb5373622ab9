/*
 * Reads the active rail point's cantilever preconfiguration and site records and builds a 3D
 * cantilever assembly for each mast from library cells and swept pipes, then adds the contact and
 * carrier wires with their hangers. OnInstall runs the whole job once through PersistForState,
 * whose handler shows any exception in a message box before the command exits. CreateOCLColumn
 * loops over the records. For each one it gets the upper and lower arm angles from CalWBAngle,
 * places and turns the parts, and gathers dimension, text, part-name and wire-point data. It then
 * stores the assembly as a named cell, 50 units from the previous one along X. After the loop,
 * ExportExcel writes the part counts, CreateCable draws the wires through the collected points,
 * and OutDrawing makes one drawing model per assembly.
 */
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.Model;
using Bentley.CifNET.Objects;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.ItemType;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using KSJ.SDK.CivilCorridor;
using KSJ.SDK.CivilNet;
using KSJ.SDK.Command.KSJCommand;
using KSJ.SDK.DomainModel;
using KSJ.SDK.MstnNet;
using KSJ.SDK.PlatformNET.ItemType;
using KSJ.SDK.Tools.OpenXML;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// 创建腕臂预配图纸命令
    /// </summary>
    partial class CreateOCLPreconfigurationCommand : KSJGeometryCommand
    {
        /// <summary>
        /// Shared by the KeyIn override and the static KeyInCommand, so the key-in the command
        /// answers to and the one other code reads from KeyInCommand stay the same.
        /// </summary>
        private const string COMMAND_STRING = "EBDOCLCmd CreateOCLPreconfiguration";

        /// <summary>
        /// Set once per record in CreateOCLColumn to that record's X2 in millimetres. The
        /// calculations in that method use a local of the same name, in metres, instead of this
        /// field.
        /// </summary>
        private double X2;
        /// <summary>
        /// Overwritten with each record's anchor section code as CreateOCLColumn loops, so after
        /// the loop it holds the last record's code. ExportExcel uses it for the spreadsheet file
        /// name and for one cell. It stays empty when there are no records.
        /// </summary>
        private string mAnchorCode = string.Empty;

        /// <summary>
        /// 初始化 <see cref="CreateOCLPreconfigurationCommand"/> 类的新实例。
        /// </summary>
        public CreateOCLPreconfigurationCommand()
            : base("CreateOCLPreconfiguration")
        { }

        /// <summary>
        /// KEYIN
        /// </summary>
        protected override string KeyIn
        {
            get { return COMMAND_STRING; }
        }

        /// <summary>
        /// Gets the key in string for this command.
        /// </summary>
        public static string KeyInCommand
        {
            get { return COMMAND_STRING; }
        }

        /// <summary>
        /// 在命令退出前将调用此方法
        /// </summary>
        protected override void OnBeforeRestartCommand()
        {
        }
        /// <summary>
        /// 在命令退出时将调用此方法
        /// </summary>
        protected override void OnExit()
        {
        }

        /// <summary>
        /// 在安装command的时候将传进一个string型的参数，从这个未解析的参数列表中得到实际的参数集合
        /// </summary>
        /// <param name="unparsedParams"></param>
        protected override void ProcessInstallParams(string unparsedParams)
        {
            if (string.IsNullOrEmpty(unparsedParams))
            {
                return;
            }


        }

        /// <summary>
        /// 根据命令状态做相应的处理,继承自 <see cref="KSJCommand"/> 类的方法。
        /// </summary>
        protected override void MoveToNextState()
        {
        }

        /// <summary>
        /// 命令启动后触发此方法,继承自 <see cref="KSJCommand"/> 类的方法。
        /// </summary>
        /// <returns>命令是否运行。</returns>
        protected override bool OnInstall()
        {
            ///1.设置先决条件
            SetPrerequisites(true);

            ///2.执行命令操作
            ///
            PersistForState();

            ///3.退出命令
            ///
            Exit();

            // The command does all its work inside OnInstall and has already called Exit before
            // this true is returned, so one key-in produces one full run.
            return true;
        }

        /// <summary>
        /// 持久化状态
        /// </summary>
        private void PersistForState()
        {
            // Any exception thrown while building, exporting or drawing ends up here and is shown
            // in full in a message box. Elements already added to the model stay there, and
            // OnInstall still exits the command afterwards.
            try
            {
                CreateOCLColumn();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// 根据方式二画出腕臂各零件并绘出视图模板
        /// </summary>
        /// <returns></returns>
        private bool CreateOCLColumn()
        {
            string templateFile = "";
            // Every part cell in the loop comes from this library, attached first; each
            // CreateCellFromLib call passes the same path.
            templateFile = EBDSystem.Instance.DgnlibTempaltePath+ "\\腕臂零配件.dgnlib";
            KSJCell.AttachLibrary(templateFile);

            // Starts at -1 and is raised at the top of each record, so the first assembly gets
            // index 0. The index sets the 50-unit spacing along X and the progress bar position.
            int column_num = -1;
            double pipelength_radius = 0.035;//腕臂管半径
            
            // Without an active rail point, or without an overhead-line file that carries a code,
            // the method returns false before any model element is made; only the library
            // attachment has happened by then.
            NavRailPointObject railpointobject = ProjectManager.Instance.ActiveRailPoint;
            if (railpointobject == null) {
                return false;
            }
            NavFileObject navfileobject = railpointobject.GetNavFileObjectFromActiveDgnFile(milavan.BIMDesign.Core.EBDEnum.CivilTypes.OverheadLine);
            if (navfileobject == null || string.IsNullOrEmpty(navfileobject.milavanCode)) {
                return false;
            }
            // Both record lists are read for the active rail point code. Preconfiguration records
            // drive the loop, and each one is paired with its site record by column code.
            List<PreconfigurationInfosModel> PreconfigurationInfos = new PreconfigurationInfosModel().GetOCLPreconfigurationInfosModel(ProjectManager.Instance.ActiveRailPointCode);
            List<SceneInfosModel> SceneInfosModelAll = new SceneInfosModel().GetOCLSceneInfosModel(ProjectManager.Instance.ActiveRailPointCode);

            List<double> RList = new List<double>();
            foreach (SceneInfosModel b in SceneInfosModelAll)
            {
                RList.Add(b.L);
            }

            // The bar runs from 0 to the record count and is advanced with column_num at the end
            // of each record.
            KSJProgressBar.StartProgressBar("正在预配接触网腕臂……", 0, PreconfigurationInfos.Count);

            // Source values are in millimetres and model coordinates in metres, so lengths are
            // scaled by 0.001: an L1 of 2500 becomes 2.5.
            double dRatio = 0.001;

            List<Element> elements = new List<Element>();

            // Collections filled across the loop: one list of dimensions per assembly, the site
            // and preconfiguration values for the drawing text, the contact and carrier points for
            // the wires, and one part name per tagged element for the spreadsheet.
            List<List<DimInfos>> lstLstDim = new List<List<DimInfos>>();
            List<SceneInfos> lstSceneInfos = new List<SceneInfos>();
            List<PreconfigurationInfos> lstPreconfigurationInfos = new List<PreconfigurationInfos>();
            List<DPoint3d> lstCantactPoint = new List<DPoint3d>();
            List<DPoint3d> lstCarrierPoint = new List<DPoint3d>();
            List<StatisticsInfos> lstStatisticsInfos = new List<StatisticsInfos>();
            foreach (PreconfigurationInfosModel pInfoModel in PreconfigurationInfos)
            {
                // Overwritten on every record, so only the last record's anchor code reaches
                // ExportExcel.
                mAnchorCode = pInfoModel.AnchorSectionCode;
                List<DimInfos> lstDimInfos = new List<DimInfos>();
                SceneInfos sceneInfos = new SceneInfos();
                PreconfigurationInfos preconfigurationInfos = new PreconfigurationInfos();
                // If no site record has this column code, sInfoModel is null and the next line
                // throws. PersistForState catches the exception and the run stops at this record,
                // with earlier assemblies already in the model.
                SceneInfosModel sInfoModel = SceneInfosModelAll.Find(x => x.ColumnCode == pInfoModel.ColumnCode);

                ocl_cantilever_preconfiguration_arc preconfiguration_Arc = new ocl_cantilever_preconfiguration_arc();
                preconfiguration_Arc.GetModel(sInfoModel.ARC);
                // The size row must match all four seat types of this record's ARC model. When
                // none matches, Find gives null and CalWBAngle throws on its first read of it.
                PreconfigurationSizeModel preconfiguration_Size= new PreconfigurationSizeModel().GetPreconfigurationSizeModel(ProjectManager.Instance.ActiveProjectCode).Find(x => x.TYPE1 == preconfiguration_Arc.bushing_seat_type && x.TYPE2 == preconfiguration_Arc.carrier_seat_type && x.TYPE3 == preconfiguration_Arc.upper_wrist_seat_type && x.TYPE4 == preconfiguration_Arc.lower_wrist_seat_type);

                column_num++;
                bool bIsRotate = false;
                // bIsRotate is true for the "正" orientation and picks the formula branch inside
                // CalWBAngle. The same string test also flips several parts and the sign of beta
                // further down.
                if (preconfiguration_Arc.positive_or_negative == "正")
                {
                    bIsRotate = true;
                }


                int nType = 1;

                List<Element> elements1 = new List<Element>();

                //模型创建
                //1.创建上腕臂对象
                string upper_wrist_seat_type = preconfiguration_Arc.upper_wrist_seat_type;
                // Both wrist seats are made at the origin with identity rotation and unit scale,
                // then turned and moved onto their base points below.
                Element eleCellUpper = KSJCell.CreateCellFromLib(upper_wrist_seat_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, templateFile);
                Element eleCellDown = KSJCell.CreateCellFromLib(preconfiguration_Arc.lower_wrist_seat_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, templateFile);

                elements1.Add(eleCellUpper);
                elements1.Add(eleCellDown);

                // columncount is reset to -1 and raised to 0 for every record, so the seat
                // placement below runs for every column.
                int columncount = -1;

                columncount++;
                string columncode = pInfoModel.ColumnCode;
                double betaAngle = sInfoModel.Beta;

                double wbAngle = 0;
                double cblAngle = 0;
                // All arm lengths (L1 to L3) and offsets along the pipes (X1 to X10) are converted
                // to metres here. They are turned back to millimetres (×1000) only when stored as
                // dimension lengths.
                double L1 = pInfoModel.L1 * dRatio;
                double L2 = pInfoModel.L2 * dRatio;
                double L3 = pInfoModel.L3 * dRatio;
                double X1 = pInfoModel.X1 * dRatio;
                double X2 = pInfoModel.X2 * dRatio;
                double X3 = pInfoModel.X3 * dRatio;
                double X4 = pInfoModel.X4 * dRatio;
                double X5 = pInfoModel.X5 * dRatio;
                double X6 = pInfoModel.X6 * dRatio;
                double X7 = pInfoModel.X7 * dRatio;
                double X8 = pInfoModel.X8 * dRatio;
                double X9 = pInfoModel.X9 * dRatio;
                double X10 = pInfoModel.X10 * dRatio;

                // Only X11, L4 and L5 are kept for the drawing text, unconverted, so they appear
                // there as read.
                preconfigurationInfos.ColumnCode = columncode;
                preconfigurationInfos.X11 = pInfoModel.X11;
                preconfigurationInfos.L4 = pInfoModel.L4;
                preconfigurationInfos.L5 = pInfoModel.L5;
                lstPreconfigurationInfos.Add(preconfigurationInfos);

                // Site values are kept in their source units for the drawing text; OutDrawing
                // scales only Hx, by 0.001, when it places the text block.
                sceneInfos.ColumnCode = columncode;
                sceneInfos.CantactHigh = sInfoModel.Hj;
                sceneInfos.a = sInfoModel.A;
                sceneInfos.Hs = sInfoModel.Hs;
                sceneInfos.Hx = sInfoModel.Hx;
                sceneInfos.H = sInfoModel.H;
                sceneInfos.Xl = sInfoModel.Xl;
                lstSceneInfos.Add(sceneInfos);

                 // The field gets the millimetre value back: a source X2 of 850 becomes 0.85 in
                 // the local and 850 in the field.
                 this.X2 = X2 * 1000;//单位换算

                 // wbAngle and cblAngle are still 0 at this point, so both radian values start at
                 // 0. CalWBAngle overwrites wbRadian and cblAngle below.
                 double wbRadian = (Math.PI / 180.0) * wbAngle;
                 double cblRadian = (Math.PI / 180.0) * cblAngle;
                 double betaRadian = (Math.PI / 180.0) * betaAngle;

                 // Seat base points lie on a line through the origin with slope Xl·0.001, so x =
                 // Xl·0.001·z. With Hs 7000 and Xl 30, endZ is 7.0 and end_z is 0.21, which puts
                 // the upper seat at (0.21, 0, 7.0). The lower seat uses Hx the same way.
                 double endZ = sInfoModel.Hs * dRatio;
                 double endX = sInfoModel.Hx * dRatio;
                 double end_z = sInfoModel.Xl * dRatio * endZ;
                DPoint3d end_upload = new DPoint3d(end_z, 0, endZ);

                double end_x = sInfoModel.Xl * dRatio * endX;
                DPoint3d end_down = new DPoint3d(end_x, 0, endX);

                // Each seat is first turned about Y by atan(Xl·0.001) so it leans with that line,
                // then moved. Turning before moving keeps the pivot at the origin, where the cell
                // was made.
                if (columncount == 0)
                {
                    MSUtil.Rotate(eleCellUpper, RotateType.Y, DPoint3d.Zero, Math.Atan(sInfoModel.Xl * dRatio));
                    MSUtil.Move(eleCellUpper, end_upload);

                    MSUtil.Rotate(eleCellDown, RotateType.Y, DPoint3d.Zero, Math.Atan(sInfoModel.Xl * dRatio));
                    MSUtil.Move(eleCellDown, end_down);
                }

                //绘制支撑定位管-上臂与下臂

                DPoint3d point_upload = MSUtil.GetBasePointOfCellByCellName(eleCellUpper, "P0");
                // Each arm's insulator is anchored at the P0 point of its seat, which is read only
                // after the seat has been placed.
                DPoint3d point_download = MSUtil.GetBasePointOfCellByCellName(eleCellDown, "P0");


                //开始计算角度;
                CalWBAngle(preconfiguration_Size, sInfoModel, dRatio, bIsRotate, X2, X3, ref wbRadian, ref cblAngle);

                //上臂绝缘子
                Element eleCellInsulator = KSJCell.CreateCellFromLib(preconfiguration_Arc.Insulator_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                // Upper-arm parts are laid out along +X from the insulator's P0 at the distances
                // X3, X1, X2 and L1, and only then turned as a group. Placing them before the turn
                // keeps their offsets measured along the turned pipe.
                MSUtil.Move(eleCellInsulator, point_upload);
                DPoint3d point_Insulator = MSUtil.GetBasePointOfCellByCellName(eleCellInsulator, "P0");

                // A quarter turn about Y makes the profile circle face along X, the direction of
                // the sweep line, so the result is a round pipe of radius 0.035 and length L1. The
                // same matrix is reused for the lower pipe and the positioning tube, which are
                // also swept along X.
                DMatrix3d matrix3d = DMatrix3d.Rotation(1, Angle.PI * 0.5);
                var circle = KSJApplication.CreateCircleElement1(point_Insulator, pipelength_radius, matrix3d);
                var line = KSJApplication.CreateLineElement2(point_Insulator, DPoint3d.Add(point_Insulator, DVector3d.UnitX, L1));
                Element ele_tem1 = KSJApplication.SweepProfileAlongPath3(circle, line);


                //承力索座
                Element eleCellclsz = KSJCell.CreateCellFromLib(preconfiguration_Arc.carrier_seat_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, templateFile);
                MSUtil.Move(eleCellclsz, DPoint3d.Add(point_Insulator, DVector3d.UnitX, X3));


                //悬吊式定位支撑线夹
                Element eleCellxdsdwzczj = KSJCell.CreateCellFromLib(preconfiguration_Arc.cantilever_support_clip_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                MSUtil.Move(eleCellxdsdwzczj, DPoint3d.Add(point_Insulator, DVector3d.UnitX, X1));
                //支撑板转动头
                Element eleCellzcbzdt = KSJCell.CreateCellFromLib(preconfiguration_Arc.bushing_seat_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                MSUtil.Move(eleCellzcbzdt, DPoint3d.Add(point_Insulator, DVector3d.UnitX, X2));
                //管帽
                Element eleCellgm70 = KSJCell.CreateCellFromLib("管帽 70", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                // The cap sits at L1, the far end of the upper pipe.
                MSUtil.Move(eleCellgm70, DPoint3d.Add(point_Insulator, DVector3d.UnitX, L1));
                // Four sleeve ears are always made, but only the first two join the assembly
                // unless X6 is larger than 1 mm; that case also adds a second connecting tube
                // further down.
                string EarsType = preconfiguration_Arc.sleeve_ears_ype;
                //套管耳
                Element eleCelltgr = KSJCell.CreateCellFromLib(EarsType, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                Element eleCelltgr2 = KSJCell.CreateCellFromLib(EarsType, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                Element eleCelltgr3 = KSJCell.CreateCellFromLib(EarsType, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                Element eleCelltgr4 = KSJCell.CreateCellFromLib(EarsType, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                elements1.Add(eleCelltgr);
                elements1.Add(eleCelltgr2);
                if (Math.Abs(X6) > 0.001)
                {
                     elements1.Add(eleCelltgr3);
                     elements1.Add(eleCelltgr4);
                }

                // The pivot for the upper arm is the upper seat's P0, read again after the seat
                // was placed.
                point_upload = MSUtil.GetBasePointOfCellByCellName(eleCellUpper, "P0");
                if (nType == 0 && columncount == 0)
                {
                    point_upload = MSUtil.GetBasePointOfCellByCellName(eleCellUpper, "P0");
                }

                if (nType == 0 && columncount == 1)
                {
                    point_upload = MSUtil.GetBasePointOfCellByCellName(eleCellUpper, "P2");
                }

                // Every upper-arm part turns by −wbRadian about the same pivot, which keeps their
                // layout along the pipe. The dimensions below are read after this turn, so they
                // follow the pipe's slope.
                MSUtil.Rotate(eleCellInsulator, RotateType.Y, point_upload, -wbRadian);
                MSUtil.Rotate(ele_tem1, RotateType.Y, point_upload, -wbRadian);
                MSUtil.Rotate(eleCellxdsdwzczj, RotateType.Y, point_upload, -wbRadian);
                MSUtil.Rotate(eleCellzcbzdt, RotateType.Y, point_upload, -wbRadian);
                MSUtil.Rotate(eleCellclsz, RotateType.Y, point_upload, -wbRadian);
                MSUtil.Rotate(eleCellgm70, RotateType.Y, point_upload, -wbRadian);

                elements1.Add(eleCellInsulator);
                elements1.Add(ele_tem1);
                elements1.Add(eleCellclsz);
                elements1.Add(eleCellxdsdwzczj);
                elements1.Add(eleCellzcbzdt);
                elements1.Add(eleCellgm70);

                //尺寸标注
                DPoint3d basePoint2 = MSUtil.GetBasePointOfCellByCellName(eleCellInsulator, "P0");
                DPoint3d toPoint2 = new DPoint3d();
                DPoint3d CellOrigin2 = new DPoint3d();
                DMatrix3d CellRotation2 = DMatrix3d.Identity;

                // A fresh DimInfos is made for each entry, so the entry already in the list is not
                // changed. nType 0 marks the upper arm, which OutDrawing draws above the pipe.
                DimInfos dimInfos = new DimInfos();
                dimInfos.nType = 0;
                dimInfos.dAngle = -wbRadian;
                dimInfos.ptStart = basePoint2;

                //绘制支撑管-上臂
                KSJCell.CellExtract(eleCellxdsdwzczj, ref toPoint2, ref CellRotation2, ref CellOrigin2);
                dimInfos.ptEnd = toPoint2;
                dimInfos.ColumnCode = columncode;
                // dLength goes back to millimetres for the drawing label; for example 0.85 m
                // becomes 850.
                dimInfos.dLength = X1 * 1000;//单位 mm
                lstDimInfos.Add(dimInfos);

                dimInfos = new DimInfos();
                dimInfos.nType = 0;
                dimInfos.dAngle = -wbRadian;
                dimInfos.ptStart = basePoint2;
                KSJCell.CellExtract(eleCellzcbzdt, ref toPoint2, ref CellRotation2, ref CellOrigin2);
                dimInfos.ptEnd = toPoint2;
                dimInfos.ColumnCode = columncode;
                dimInfos.dLength = X2 * 1000;//单位 mm
                lstDimInfos.Add(dimInfos);

                dimInfos = new DimInfos();
                dimInfos.nType = 0;
                dimInfos.dAngle = -wbRadian;
                dimInfos.ptStart = basePoint2;
                KSJCell.CellExtract(eleCellclsz, ref toPoint2, ref CellRotation2, ref CellOrigin2);
                dimInfos.ptEnd = toPoint2;
                dimInfos.ColumnCode = columncode;
                dimInfos.dLength = X3 * 1000;//单位 mm
                lstDimInfos.Add(dimInfos);

                dimInfos = new DimInfos();
                dimInfos.nType = 0;
                dimInfos.dAngle = -wbRadian;
                dimInfos.ptStart = basePoint2;
                KSJCell.CellExtract(eleCellgm70, ref toPoint2, ref CellRotation2, ref CellOrigin2);
                dimInfos.ptEnd = toPoint2;
                dimInfos.ColumnCode = columncode;
                dimInfos.dLength = L1 * 1000;//单位 mm
                lstDimInfos.Add(dimInfos);
                //绘制支撑管-下臂
                Element eleCellInsulator1 = KSJCell.CreateCellFromLib(preconfiguration_Arc.Insulator_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                MSUtil.Move(eleCellInsulator1, point_download);
                DPoint3d point_Insulator1 = MSUtil.GetBasePointOfCellByCellName(eleCellInsulator1, "P0");

                var circle1 = KSJApplication.CreateCircleElement1(point_Insulator1, pipelength_radius, matrix3d, 0);
                var line1 = KSJApplication.CreateLineElement2(point_Insulator1, DPoint3d.Add(point_Insulator1, DVector3d.UnitX, L2));
                Element ele_tem2 = KSJApplication.SweepProfileAlongPath3(circle1, line1);

                //悬吊式定位支撑线夹
                Element eleCellxdsdwzczj3 = KSJCell.CreateCellFromLib(preconfiguration_Arc.cantilever_support_clip_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                // This clip and the bushing seat below are flipped about X by π while still at the
                // origin, so they face downward before being moved onto the pipe.
                MSUtil.Rotate(eleCellxdsdwzczj3, RotateType.X, DPoint3d.Zero, Math.PI);
                MSUtil.Move(eleCellxdsdwzczj3, DPoint3d.Add(point_Insulator1, DVector3d.UnitX, X5));

                //线夹
                Element eleCelldwzczj3 = KSJCell.CreateCellFromLib(preconfiguration_Arc.cantilever_support_clip_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                //定位支撑线夹
                Element eleCellxdsdwzczj6 = KSJCell.CreateCellFromLib(preconfiguration_Arc.position_support_clip_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                // The positioning support clip made just above is not placed here. It is moved
                // later to X8 on the positioning tube, where it is the far end of the lower
                // connecting tube when X6 is set.
                MSUtil.Move(eleCelldwzczj3, DPoint3d.Add(point_Insulator1, DVector3d.UnitX, X6));

                //支撑板转动头
                Element eleCellzcbzdt2 = KSJCell.CreateCellFromLib(preconfiguration_Arc.bushing_seat_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                MSUtil.Rotate(eleCellzcbzdt2, RotateType.X, DPoint3d.Zero, Math.PI);
                MSUtil.Move(eleCellzcbzdt2, DPoint3d.Add(point_Insulator1, DVector3d.UnitX, X7));

                Element eleCellDZ1 = KSJCell.CreateCellFromLib("DZ1", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                MSUtil.Move(eleCellDZ1, DPoint3d.Add(point_Insulator1, DVector3d.UnitX, X4));
                //管帽
                Element eleCellgm701 = KSJCell.CreateCellFromLib("管帽 70", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                MSUtil.Move(eleCellgm701, DPoint3d.Add(point_Insulator1, DVector3d.UnitX, L2));

                point_download = MSUtil.GetBasePointOfCellByCellName(eleCellDown, "P0");

                if (nType == 0 && columncount == 0)
                {
                    point_download = MSUtil.GetBasePointOfCellByCellName(eleCellDown, "P0");
                }

                if (nType == 0 && columncount == 1)
                {
                    point_download = MSUtil.GetBasePointOfCellByCellName(eleCellDown, "P2");
                }
                // cblAngle already comes back from CalWBAngle in radians, so it is used here
                // without the degree conversion applied to the other angles.
                cblRadian = cblAngle;


                MSUtil.Rotate(eleCellzcbzdt2, RotateType.Y, point_download, -cblRadian);
                MSUtil.Rotate(eleCellInsulator1, RotateType.Y, point_download, -cblRadian);
                MSUtil.Rotate(ele_tem2, RotateType.Y, point_download, -cblRadian);
                MSUtil.Rotate(eleCellxdsdwzczj3, RotateType.Y, point_download, -cblRadian);
                // The clip at X6 is turned, added and dimensioned only when X6 exceeds 1 mm;
                // otherwise it stays out of the assembly.
                if (Math.Abs(X6) > 0.001)
                {
                    MSUtil.Rotate(eleCelldwzczj3, RotateType.Y, point_download, -cblRadian);
                }
                MSUtil.Rotate(eleCellgm701, RotateType.Y, point_download, -cblRadian);
                MSUtil.Rotate(eleCellDZ1, RotateType.Y, point_download, -cblRadian);

                elements1.Add(eleCellzcbzdt2);
                elements1.Add(eleCellInsulator1);
                elements1.Add(ele_tem2);
                elements1.Add(eleCellxdsdwzczj3);
                if (Math.Abs(X6) > 0.001)
                {
                    elements1.Add(eleCelldwzczj3);
                }
                elements1.Add(eleCellgm701);
                elements1.Add(eleCellDZ1);

                // Lower-arm dimensions use nType 1, which OutDrawing draws below the pipe.
                List<DimInfos> lstDimField = new List<DimInfos>();

                DPoint3d basePoint3 = MSUtil.GetBasePointOfCellByCellName(eleCellInsulator1, "P0");
                DPoint3d toPoint3 = new DPoint3d();
                DPoint3d CellOrigin3 = new DPoint3d();
                DMatrix3d CellRotation3 = DMatrix3d.Identity;

                dimInfos = new DimInfos();
                dimInfos.nType = 1;
                dimInfos.dAngle = -cblRadian;
                dimInfos.ptStart = basePoint3;

                KSJCell.CellExtract(eleCellxdsdwzczj3, ref toPoint3, ref CellRotation3, ref CellOrigin3);
                dimInfos.ptEnd = toPoint3;
                dimInfos.ColumnCode = columncode;
                dimInfos.dLength = X5 * 1000;//单位 mm

                lstDimField.Add(dimInfos);

                dimInfos = new DimInfos();
                dimInfos.nType = 1;
                dimInfos.dAngle = -cblRadian;
                dimInfos.ptStart = basePoint3;

                KSJCell.CellExtract(eleCellDZ1, ref toPoint3, ref CellRotation3, ref CellOrigin3);
                dimInfos.ptEnd = toPoint3;
                dimInfos.ColumnCode = columncode;
                dimInfos.dLength = X4 * 1000;//单位 mm
                lstDimField.Add(dimInfos);

                if (Math.Abs(X6) > 0.001)
                {
                    dimInfos = new DimInfos();
                    dimInfos.nType = 1;
                    dimInfos.dAngle = -cblRadian;
                    dimInfos.ptStart = basePoint3;

                    KSJCell.CellExtract(eleCelldwzczj3, ref toPoint3, ref CellRotation3, ref CellOrigin3);
                    dimInfos.ptEnd = toPoint3;
                    dimInfos.ColumnCode = columncode;
                    dimInfos.dLength = X6 * 1000;//单位 mm
                    lstDimField.Add(dimInfos);
                }

                dimInfos = new DimInfos();
                dimInfos.nType = 1;
                dimInfos.dAngle = -cblRadian;
                dimInfos.ptStart = basePoint3;

                KSJCell.CellExtract(eleCellzcbzdt2, ref toPoint3, ref CellRotation3, ref CellOrigin3);
                dimInfos.ptEnd = toPoint3;
                dimInfos.ColumnCode = columncode;
                dimInfos.dLength = X7 * 1000;//单位 mm


                lstDimField.Add(dimInfos);
                dimInfos = new DimInfos();
                dimInfos.nType = 1;
                dimInfos.dAngle = -cblRadian;
                dimInfos.ptStart = basePoint3;

                KSJCell.CellExtract(eleCellgm701, ref toPoint3, ref CellRotation3, ref CellOrigin3);
                dimInfos.ptEnd = toPoint3;
                dimInfos.ColumnCode = columncode;
                dimInfos.dLength = L2 * 1000;//单位 mm


                lstDimField.Add(dimInfos);
                // Sorting by length puts the shortest dimension first, so OutDrawing stacks it
                // nearest the pipe and the longer ones further out. With X5 300, X4 900 and L2
                // 1800, the order is 300, 900, 1800.
                lstDimField.Sort((DimInfos a, DimInfos c) => { return a.dLength < c.dLength ? -1 : 1; });
                lstDimInfos.AddRange(lstDimField);

                //上下臂之间的套管耳连接管
                DPoint3d point_tgr = MSUtil.GetBasePointOfCellByCellName(eleCellxdsdwzczj, "P0");
                // The sleeve-ear tube joins the upper-arm clip to the flipped lower-arm clip. Each
                // ear is moved to its clip's P0 and turned to face the other, so the tube runs
                // between the ears' P0 points.
                MSUtil.Move(eleCelltgr, point_tgr);
                MSUtil.Rotate(eleCelltgr, RotateType.Y, point_tgr, -wbAngle);
                DPoint3d point_tgr2 = MSUtil.GetBasePointOfCellByCellName(eleCellxdsdwzczj3, "P0");
                // v_tgr points from the lower clip to the upper clip. Its angle to X sets both ear
                // rotations, and it is also the normal of the tube's profile circle.
                DVector3d v_tgr = point_tgr - point_tgr2;
                v_tgr.NormalizeInPlace();
                MSUtil.Move(eleCelltgr2, point_tgr2);
                MSUtil.Rotate(eleCelltgr2, RotateType.Y, point_tgr2, Math.PI - cblAngle);
                Angle angleTgr = v_tgr.AngleTo(DVector3d.UnitX);
                double angleRadian_tgr = angleTgr.Radians;
                MSUtil.Rotate(eleCelltgr, RotateType.Y, point_tgr, Math.PI / 2 - angleRadian_tgr + wbAngle);
                MSUtil.Rotate(eleCelltgr2, RotateType.Y, point_tgr2, -(angleRadian_tgr - cblAngle - Math.PI / 2));
                DPoint3d point_tgrStart = MSUtil.GetBasePointOfCellByCellName(eleCelltgr, "P0");
                DPoint3d point_tgrEnd = MSUtil.GetBasePointOfCellByCellName(eleCelltgr2, "P0");
                // The columns v×Y, Y and v make a frame whose third axis is the path direction, so
                // the circle of radius 0.021 lies square to the tube.
                DMatrix3d matrix_tgr = DMatrix3d.FromColumns(v_tgr.CrossProduct(DVector3d.UnitY), DVector3d.UnitY, v_tgr);
                var circle3 = KSJApplication.CreateCircleElement1(point_tgrStart, 0.021, matrix_tgr, 0);
                var line3 = KSJApplication.CreateLineElement2(point_tgrStart, point_tgrEnd);
                Element ele_tem3 = KSJApplication.SweepProfileAlongPath3(circle3, line3);
                elements1.Add(ele_tem3);

                //定位管
                DPoint3d point_DZ1 = MSUtil.GetBasePointOfCellByCellName(eleCellDZ1, "P0");
                Element eleCellzde = KSJCell.CreateCellFromLib(preconfiguration_Arc.rotating_ears_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                MSUtil.Move(eleCellzde, point_DZ1);

                DPoint3d point_Insulator3 = MSUtil.GetBasePointOfCellByCellName(eleCellzde, "P0");
                var circle2 = KSJApplication.CreateCircleElement1(point_Insulator3, 0.0275, matrix3d, 0);
                var line2 = KSJApplication.CreateLineElement2(point_Insulator3, DPoint3d.Add(point_Insulator3, DVector3d.UnitX, L3));
                Element ele_tem4 = KSJApplication.SweepProfileAlongPath3(circle2, line2);

                //管帽
                Element eleCellgm55 = KSJCell.CreateCellFromLib("管帽 55", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                MSUtil.Move(eleCellgm55, DPoint3d.Add(point_Insulator3, DVector3d.UnitX, L3));

                MSUtil.Move(eleCellxdsdwzczj6, DPoint3d.Add(point_Insulator3, DVector3d.UnitX, X8));

                //定位钩
                Element eleCelldwg = KSJCell.CreateCellFromLib(preconfiguration_Arc.hand_line_position_hook_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                MSUtil.Move(eleCelldwg, DPoint3d.Add(point_Insulator3, DVector3d.UnitX, X8));

                Element eleCellDZ12 = KSJCell.CreateCellFromLib(preconfiguration_Arc.positioner_seat_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);              
                DPoint3d basePointDZ2 = DPoint3d.Add(point_Insulator3, DVector3d.UnitX, X9);
                // The positioner seat sits at X9 along the tube.
                MSUtil.Move(eleCellDZ12, basePointDZ2);
                // For "正" masts the positioner seat is flipped about the Z axis, and beta
                // changes sign below. The locator and stay-wire parts depend on both.
                if (preconfiguration_Arc.positive_or_negative == "正")
                {
                    MSUtil.Rotate(eleCellDZ12, RotateType.Z, basePointDZ2, Math.PI);
                }

                Element eleCellDZ14 = KSJCell.CreateCellFromLib(preconfiguration_Arc.windproof_stay_wire_locating_ring_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);          
                DPoint3d basePointDZ4 = DPoint3d.Add(point_Insulator3, DVector3d.UnitX, X10);
                MSUtil.Move(eleCellDZ14, basePointDZ4);

                if (preconfiguration_Arc.positive_or_negative == "正")
                {
                    betaRadian = -1 * betaRadian;
                }


                // eleCellDZ15 is used only when no positioner seat element was produced. In that
                // case the locator goes straight onto the tube at X9 and takes the seat's place in
                // the X9 dimension and in the contact points.
                Element eleCellDZ15 = null;

                if (eleCellDZ12 == null)
                {
                    eleCellDZ15 = KSJCell.CreateCellFromLib(preconfiguration_Arc.locator_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                    DPoint3d basePointDZ5 = DPoint3d.Add(point_Insulator3, DVector3d.UnitX, X9);
                    MSUtil.Move(eleCellDZ15, basePointDZ5);

                    // "反" flips this locator about Z, while for "正" it is the seat that was
                    // flipped. The locator mounted on the seat further down follows the same rule.
                    if (preconfiguration_Arc.positive_or_negative == "反")
                    {
                        MSUtil.Rotate(eleCellDZ15, RotateType.Z, basePointDZ5, Math.PI);
                    }

                    MSUtil.Rotate(eleCellDZ15, RotateType.Y, point_DZ1, betaRadian);

                    elements1.Add(eleCellDZ15);
                }

                // All positioning-tube parts turn together about DZ1's P0 by betaRadian, after the
                // "正" sign change above.
                MSUtil.Rotate(eleCellzde, RotateType.Y, point_DZ1, betaRadian);
                MSUtil.Rotate(ele_tem4, RotateType.Y, point_DZ1, betaRadian);
                MSUtil.Rotate(eleCellxdsdwzczj6, RotateType.Y, point_DZ1, betaRadian);
                MSUtil.Rotate(eleCellDZ12, RotateType.Y, point_DZ1, betaRadian);
                MSUtil.Rotate(eleCellgm55, RotateType.Y, point_DZ1, betaRadian);
                MSUtil.Rotate(eleCelldwg, RotateType.Y, point_DZ1, betaRadian);
                MSUtil.Rotate(eleCellDZ14, RotateType.Y, point_DZ1, betaRadian);

                elements1.Add(eleCellzde);
                elements1.Add(ele_tem4);
                elements1.Add(eleCellxdsdwzczj6);
                elements1.Add(eleCellgm55);
                elements1.Add(eleCelldwg);
                elements1.Add(eleCellDZ14);

                // Positioning-tube dimensions use nType 2, which OutDrawing draws above the tube.
                // Like the lower arm, they are sorted by length before being added.
                List<DimInfos> lstDimField2 = new List<DimInfos>();

                DPoint3d basePoint4 = MSUtil.GetBasePointOfCellByCellName(eleCellzde, "P0");
                DPoint3d toPoint4 = new DPoint3d();
                DPoint3d CellOrigin4 = new DPoint3d();
                DMatrix3d CellRotation4 = DMatrix3d.Identity;

                dimInfos = new DimInfos();
                dimInfos.nType = 2;
                dimInfos.dAngle = betaRadian;
                dimInfos.ptStart = basePoint4;

                dimInfos.ColumnCode = columncode;
                dimInfos.dLength = X10 * 1000;//单位 mm

                // The X10 dimension to the windproof ring is added only when that element exists.
                if (eleCellDZ14 != null)
                {
                    KSJCell.CellExtract(eleCellDZ14, ref toPoint4, ref CellRotation4, ref CellOrigin4);
                    dimInfos.ptEnd = toPoint4;

                    lstDimField2.Add(dimInfos);
                }

                // The X8 dimension ends at the support clip when X6 is set and at the hook
                // otherwise. These are the parts that the connecting tube or the hanger wire
                // attach to in each case.
                if (Math.Abs(X6) > 0.001)
                {
                    KSJCell.CellExtract(eleCellxdsdwzczj6, ref toPoint4, ref CellRotation4, ref CellOrigin4);
                }
                else
                {
                    KSJCell.CellExtract(eleCelldwg, ref toPoint4, ref CellRotation4, ref CellOrigin4);
                }


                dimInfos = new DimInfos();
                dimInfos.nType = 2;
                dimInfos.dAngle = betaRadian;
                dimInfos.ptStart = basePoint4;
                dimInfos.ptEnd = toPoint4;

                dimInfos.ColumnCode = columncode;
                dimInfos.dLength =X8 * 1000;//单位 mm

                lstDimField2.Add(dimInfos);

                dimInfos = new DimInfos();
                dimInfos.nType = 2;
                dimInfos.dAngle = betaRadian;
                dimInfos.ptStart = basePoint4;

                // The X9 dimension ends at the seat if there is one, or else at the locator made
                // in its place.
                if (eleCellDZ12 != null)
                {
                    KSJCell.CellExtract(eleCellDZ12, ref toPoint4, ref CellRotation4, ref CellOrigin4);
                }
                else
                {
                    KSJCell.CellExtract(eleCellDZ15, ref toPoint4, ref CellRotation4, ref CellOrigin4);
                }
                dimInfos.ptEnd = toPoint4;
                dimInfos.ColumnCode = columncode;
                dimInfos.dLength = X9 * 1000;//单位 mm




                lstDimField2.Add(dimInfos);
                dimInfos = new DimInfos();
                dimInfos.nType = 2;
                dimInfos.dAngle = betaRadian;
                dimInfos.ptStart = basePoint4;

                KSJCell.CellExtract(eleCellgm55, ref toPoint4, ref CellRotation4, ref CellOrigin4);
                dimInfos.ptEnd = toPoint4;
                dimInfos.ColumnCode = columncode;
                dimInfos.dLength =L3 * 1000;//单位 mm




                lstDimField2.Add(dimInfos);

                lstDimField2.Sort((DimInfos a, DimInfos c) => { return a.dLength < c.dLength ? -1 : 1; });
                lstDimInfos.AddRange(lstDimField2);
                // lstLstDim gets one list per record in the same order that elements gets its
                // assembly, so index i pairs an assembly with its dimensions in the drawing loop.
                lstLstDim.Add(lstDimInfos);

                Element eleCellDZ16 = null;

                // With a seat present, the locator is set on the seat's P0 and tilted about Y by
                // Alpha degrees, positive for "正" and negative otherwise. For example, Alpha 10
                // gives ±0.1745 radians.
                if (eleCellDZ12 != null)
                {
                    DPoint3d eleCellDZ13Point = MSUtil.GetBasePointOfCellByCellName(eleCellDZ12, "P0");
                    eleCellDZ16 = KSJCell.CreateCellFromLib(preconfiguration_Arc.locator_type, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                    DPoint3d basePointDZ7 = eleCellDZ13Point;
                    MSUtil.Move(eleCellDZ16, eleCellDZ13Point);

                    if (preconfiguration_Arc.positive_or_negative == "反")
                    {
                        MSUtil.Rotate(eleCellDZ16, RotateType.Z, basePointDZ7, Math.PI);
                    }

                    if (preconfiguration_Arc.positive_or_negative == "正")
                    {
                        MSUtil.Rotate(eleCellDZ16, RotateType.Y, eleCellDZ13Point, Math.PI * pInfoModel.Alpha / 180);
                    }
                    else
                    {
                        MSUtil.Rotate(eleCellDZ16, RotateType.Y, eleCellDZ13Point, -Math.PI * pInfoModel.Alpha / 180);
                    }

                    // The windproof stay wire runs from the ring on the tube to the locator: an
                    // upper fitting at the ring's P0 and a lower one at the locator's P0, each
                    // turned to face the other, with a wire of radius 0.0015 swept between their
                    // P0 points.
                    if (eleCellDZ14 != null)
                    {
                        Element eleCellFF = KSJCell.CreateCellFromLib("防风拉线上", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                        DPoint3d point_PF = MSUtil.GetBasePointOfCellByCellName(eleCellDZ14, "P0");
                        MSUtil.Move(eleCellFF, point_PF);

                        if (preconfiguration_Arc.positive_or_negative == "正")
                        {
                            MSUtil.Rotate(eleCellFF, RotateType.Z, point_PF, Math.PI);
                        }
                        elements1.Add(eleCellFF);

                        Element eleCellFF1 = KSJCell.CreateCellFromLib("防风拉线下", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, templateFile);
                        DPoint3d point_PF1 = MSUtil.GetBasePointOfCellByCellName(eleCellDZ16, "P0");
                        MSUtil.Move(eleCellFF1, point_PF1);

                        if (preconfiguration_Arc.positive_or_negative == "正")
                        {
                            MSUtil.Rotate(eleCellFF1, RotateType.Z, point_PF1, Math.PI);
                        }
                        elements1.Add(eleCellFF1);

                        // The first vector runs from ring to locator and is measured against +X.
                        // The second runs back and is measured against −X, and it also sets the
                        // orientation of the wire's profile circle.
                        DVector3d v_down_leave = point_PF1 - point_PF;
                        v_down_leave.NormalizeInPlace();

                        Angle angleF = v_down_leave.AngleTo(DVector3d.UnitX);
                        double angleRadian_F = angleF.Radians;

                        if (preconfiguration_Arc.positive_or_negative == "反")
                        {
                            MSUtil.Rotate(eleCellFF, RotateType.Y, point_PF, angleRadian_F);
                        }
                        else
                        {
                            MSUtil.Rotate(eleCellFF, RotateType.Y, point_PF, angleRadian_F);
                        }

                        v_down_leave = point_PF - point_PF1;
                        v_down_leave.NormalizeInPlace();

                        angleF = v_down_leave.AngleTo(-(DVector3d.UnitX));
                        angleRadian_F = angleF.Radians;

                        if (preconfiguration_Arc.positive_or_negative == "反")
                        {
                            MSUtil.Rotate(eleCellFF1, RotateType.Y, point_PF1, angleRadian_F);
                        }
                        else
                        {
                            MSUtil.Rotate(eleCellFF1, RotateType.Y, point_PF1, angleRadian_F);
                        }

                        // The fitting points are read again after turning, because the wire must
                        // start and end where the fittings now hold it.
                        point_PF = MSUtil.GetBasePointOfCellByCellName(eleCellFF, "P0");
                        point_PF1 = MSUtil.GetBasePointOfCellByCellName(eleCellFF1, "P0");


                        DMatrix3d matrix_F = DMatrix3d.FromColumns(v_down_leave.CrossProduct(DVector3d.UnitY), DVector3d.UnitY, v_down_leave);

                        var circle_F = KSJApplication.CreateCircleElement1(point_PF1, 0.0015, matrix_F, 0);
                        var line_F = KSJApplication.CreateLineElement2(point_PF1, point_PF);
                        Element ele_tem_F = KSJApplication.SweepProfileAlongPath3(circle_F, line_F);
                        if (ele_tem_F != null)
                        {
                            elements1.Add(ele_tem_F);
                        }
                    }

                    elements1.Add(eleCellDZ12);
                    elements1.Add(eleCellDZ16);
                }

                // With X6 above 1 mm, the lower clip and the positioning support clip are linked
                // by a tube of radius 0.021 between two sleeve ears. Otherwise a hanger wire with
                // two cells named by heartRingType runs from the hook to the carrier seat.
                if (Math.Abs(X6 - 0) > 0.001)
                {
                    //套管耳之间的连接管
                    DPoint3d point_tgr3 = MSUtil.GetBasePointOfCellByCellName(eleCelldwzczj3, "P0");
                    MSUtil.Move(eleCelltgr3, point_tgr3);
                    DPoint3d point_tgr4 = MSUtil.GetBasePointOfCellByCellName(eleCellxdsdwzczj6, "P0");
                    MSUtil.Move(eleCelltgr4, point_tgr4);
                    MSUtil.Rotate(eleCelltgr4, RotateType.Y, point_tgr4, Math.PI);
                    DVector3d v_tgr3 = point_tgr4 - point_tgr3;
                    // This straight line between the two clip points is added to the model
                    // directly, not to the assembly cell.
                    KSJApplication.CreateLineElement2(point_tgr3, point_tgr4).AddToModel();
                    v_tgr3.NormalizeInPlace();
                    // Each ear is turned by the angle between the clip-to-clip vector and the
                    // vertical: the first vector is measured against −Z, and the reversed one
                    // against +Z.
                    Angle angleTgr3 = v_tgr3.AngleTo(-DVector3d.UnitZ);
                    double angleRadian_tgr3 = angleTgr3.Radians;
                    if (preconfiguration_Arc.positive_or_negative == "反")
                    {
                        MSUtil.Rotate(eleCelltgr3, RotateType.Y, point_tgr3, -angleRadian_tgr3);
                    }
                    else
                    {
                        MSUtil.Rotate(eleCelltgr3, RotateType.Y, point_tgr3, -angleRadian_tgr3);
                    }

                    v_tgr3 = point_tgr3 - point_tgr4;
                    angleTgr3 = v_tgr3.AngleTo(DVector3d.UnitZ);
                    angleRadian_tgr3 = angleTgr3.Radians;
                    if (preconfiguration_Arc.positive_or_negative == "反")
                    {
                        MSUtil.Rotate(eleCelltgr4, RotateType.Y, point_tgr4, -angleRadian_tgr3);
                    }
                    else
                    {
                        MSUtil.Rotate(eleCelltgr4, RotateType.Y, point_tgr4, -angleRadian_tgr3);
                    }

                    DPoint3d point_tgr3Start = MSUtil.GetBasePointOfCellByCellName(eleCelltgr3, "P0");
                    DPoint3d point_tgr4End = MSUtil.GetBasePointOfCellByCellName(eleCelltgr4, "P0");
                    // v_tgr3 now points from the second ear back to the first. The frame keeps it
                    // as the third axis, so the profile circle is square to the tube.
                    DMatrix3d matrix_tgr3 = DMatrix3d.FromColumns(v_tgr3.CrossProduct(DVector3d.UnitY), DVector3d.UnitY, v_tgr3);
                    var circle4 = KSJApplication.CreateCircleElement1(point_tgr3Start, 0.021, matrix_tgr3, 0);
                    var line4 = KSJApplication.CreateLineElement2(point_tgr3Start, point_tgr4End);
                    Element ele_tem5 = KSJApplication.SweepProfileAlongPath3(circle4, line4);
                    elements1.Add(ele_tem5);
                }
                else
                {
                    //定位管吊线
                    string heartRingType = "定位管吊线心形环";
                    // Ring one sits on the hook's P0, turned +90° about Y, and ring two sits on
                    // the carrier seat's P0, turned −90°. Each is then turned further by the angle
                    // between the line joining them and the vertical, with the sign set by "反".
                    Element eleCellxxh1 = KSJCell.CreateCellFromLib(heartRingType, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, templateFile);
                    Element eleCellxxh2 = KSJCell.CreateCellFromLib(heartRingType, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, templateFile);
                    DPoint3d point_xxh1 = MSUtil.GetBasePointOfCellByCellName(eleCelldwg, "P0");
                    MSUtil.Move(eleCellxxh1, point_xxh1);
                    MSUtil.Rotate(eleCellxxh1, RotateType.Y, point_xxh1, Math.PI / 2);
                    DPoint3d point_xxh2 = MSUtil.GetBasePointOfCellByCellName(eleCellclsz, "P0");
                    MSUtil.Move(eleCellxxh2, point_xxh2);
                    MSUtil.Rotate(eleCellxxh2, RotateType.Y, point_xxh2, -Math.PI / 2);

                    DVector3d v_xxh = point_xxh1 - point_xxh2;
                    v_xxh.NormalizeInPlace();
                    Angle angleXxh = v_xxh.AngleTo(-DVector3d.UnitZ);
                    double angleRadian_xxh = angleXxh.Radians;
                    if (preconfiguration_Arc.positive_or_negative == "反")
                    {
                        MSUtil.Rotate(eleCellxxh2, RotateType.Y, point_xxh2, -angleRadian_xxh);
                    }
                    else
                    {
                        MSUtil.Rotate(eleCellxxh2, RotateType.Y, point_xxh2, angleRadian_xxh);
                    }

                    v_xxh = point_xxh2 - point_xxh1;
                    v_xxh.NormalizeInPlace();
                    angleXxh = v_xxh.AngleTo(DVector3d.UnitZ);
                    angleRadian_xxh = angleXxh.Radians;
                    if (preconfiguration_Arc.positive_or_negative == "反")
                    {
                        MSUtil.Rotate(eleCellxxh1, RotateType.Y, point_xxh1, -angleRadian_xxh);
                    }
                    else
                    {
                        MSUtil.Rotate(eleCellxxh1, RotateType.Y, point_xxh1, angleRadian_xxh);
                    }

                    // After the rings are turned, two wires of radius 0.003 are swept, one between
                    // the rings' P0 points and one between their P1 points, plus a plain line
                    // between the P1 points. The frame built from v_xxh serves both profiles.
                    point_xxh1 = MSUtil.GetBasePointOfCellByCellName(eleCellxxh1, "P0");
                    point_xxh2 = MSUtil.GetBasePointOfCellByCellName(eleCellxxh2, "P0");
                    elements1.Add(eleCellxxh1);
                    elements1.Add(eleCellxxh2);

                    DMatrix3d matrix_xxh = DMatrix3d.FromColumns(v_xxh.CrossProduct(DVector3d.UnitY), DVector3d.UnitY, v_xxh);
                    var circle5 = KSJApplication.CreateCircleElement1(point_xxh2, 0.003, matrix_xxh, 0);
                    var line5 = KSJApplication.CreateLineElement2(point_xxh2, point_xxh1);
                    Element ele_tem6 = KSJApplication.SweepProfileAlongPath3(circle5, line5);
                    if (ele_tem6 != null)
                    {
                        elements1.Add(ele_tem6);
                    }

                    point_xxh1 = MSUtil.GetBasePointOfCellByCellName(eleCellxxh1, "P1");
                    point_xxh2 = MSUtil.GetBasePointOfCellByCellName(eleCellxxh2, "P1");
                    var circle6 = KSJApplication.CreateCircleElement1(point_xxh2, 0.003, matrix_xxh, 0);
                    var line6 = KSJApplication.CreateLineElement2(point_xxh2, point_xxh1);
                    Element ele_tem7 = KSJApplication.SweepProfileAlongPath3(circle6, line6);
                    if (ele_tem7 != null)
                    {
                        elements1.Add(ele_tem7);
                    }
                    elements1.Add(KSJApplication.CreateLineElement2(point_xxh1, point_xxh2));
                }

                // Each non-null part that is a cell carrying the "腕臂预配" item adds one entry, named
                // by its "规格" value; parts without that item are not counted. ExportExcel later
                // groups these entries into counts.
                foreach (Element a in elements1)
                {
                    if (a != null)
                    {
                        IDgnECInstance ecInstance = GetECInstanceFromElement(a, "腕臂预配");

                        if (ecInstance != null)
                        {
                            StatisticsInfos statisticsInfos = new StatisticsInfos();
                            statisticsInfos.PartName = ItemTypeTools.GetValue(ecInstance, "规格").ToString();
                            lstStatisticsInfos.Add(statisticsInfos);
                        }
                    }
                }






                // All collected parts of this record become one cell named by the column code,
                // made at the origin.
                Element templateelement = KSJCell.CreateCellElement1(pInfoModel.ColumnCode, elements1, DPoint3d.Zero, false);

                if (templateelement != null)
                {
                    //放到空间位置
                    DPoint3d point = new DPoint3d(column_num * 50, 0, 0);
                    // The assembly is stood upright by −90° about Z. The drawing loop
                    // turns it back by +90° while producing views, then restores it.
                    MSUtil.Rotate(templateelement, RotateType.Z, DPoint3d.Zero, -Math.PI / 2);
                    // Moving after the turn keeps the turn about the origin, so the offset stays
                    // on X: the third record (column_num 2) lands at (100, 0, 0).
                    MSUtil.Move(templateelement, point);

                    templateelement.AddToModel();

                    // 附加腕臂预配属性
                    OCLPreconfigurationItemType model = new OCLPreconfigurationItemType(templateelement);
                    // The item type attached to the placed assembly carries the column code.
                    model.Code = columncode;
                    model.Attach();
                }

                //获取承力点
                if (preconfiguration_Arc.positive_or_negative == "正")
                {
                    // Carrier points are read from the carrier seat cell inside the placed
                    // assembly, so they are in world coordinates: P1 to P3 for "正" and P4 to P6
                    // otherwise, three per column.
                    lstCarrierPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.carrier_seat_type, "P1"));
                    lstCarrierPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.carrier_seat_type, "P2"));
                    lstCarrierPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.carrier_seat_type, "P3"));
                }
                else
                {
                    lstCarrierPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.carrier_seat_type, "P4"));
                    lstCarrierPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.carrier_seat_type, "P5"));
                    lstCarrierPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.carrier_seat_type, "P6"));
                }

                //获取接触点
                if (eleCellDZ16 != null)
                {
                    // Contact points come from the locator: three (P1 to P3) when it sits on a
                    // seat, and two (P0 and P1) when it took the seat's place.
                    lstCantactPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.locator_type, "P1"));
                    lstCantactPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.locator_type, "P2"));
                    lstCantactPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.locator_type, "P3"));
                }

                if (eleCellDZ15 != null)
                {
                    lstCantactPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.locator_type, "P0"));
                    lstCantactPoint.Add(MSUtil.GetBasePointOfCellByCellName(templateelement, preconfiguration_Arc.locator_type, "P1"));
                }

                KSJProgressBar.UpdateProgressBar(column_num, columncode);
                // templateelement is added even when null, so elements stays one-to-one with
                // lstLstDim.
                elements.Add(templateelement);
            }
            KSJProgressBar.EndProgressBar();

            // The spreadsheet is written beside the overhead-line file.
            ExportExcel(navfileobject.GetFullPath(), lstStatisticsInfos);

            // Contact and carrier points from all assemblies are passed together, so the wires
            // span every column of this run. CreateCable also appends hanger points to
            // lstCarrierPoint.
            CreateCable(lstCantactPoint, lstCarrierPoint);

            if (elements.Count != lstLstDim.Count)
            {
                // Both lists gain one entry per record, so they normally match. A mismatch skips
                // only the drawings; the assemblies, spreadsheet and wires already made remain.
                return true;
            }

            //添加视图
            for (int i = 0; i < elements.Count; i++)
            {
                // Turning +90° about the world origin undoes the placement turn for drawing and
                // carries the X offset onto Y, so (100, 0, 0) goes to (0, 100, 0); OutDrawing's
                // copy cancels that Y. The turn back afterwards restores the assembly in the
                // model.
                MSUtil.Rotate(elements[i], RotateType.Z, new DPoint3d(), Math.PI / 2);
                // The drawing is named by the column code of the first dimension in that record's
                // list. Every entry in the list carries the same code.
                OutDrawing(elements[i], lstLstDim[i].First().ColumnCode, lstLstDim[i], lstSceneInfos, lstPreconfigurationInfos,navfileobject.GetFullPath());
                MSUtil.Rotate(elements[i], RotateType.Z, new DPoint3d(), -Math.PI / 2);
            }



            return true;
        }

        /// <summary>
        /// 计算线索角度
        /// </summary>
        /// <param name="preconfiguration_Size"></param>
        /// <param name="sInfoModel"></param>
        /// <param name="dUnit"></param>
        /// <param name="bIsRotate"></param>
        /// <param name="O_X2"></param>
        /// <param name="O_X3"></param>
        /// <param name="dAngle_PWB"></param>
        /// <param name="O_omega"></param>
        private void CalWBAngle(PreconfigurationSizeModel preconfiguration_Size, SceneInfosModel sInfoModel
            , double dUnit, bool bIsRotate,
            double O_X2, double O_X3,
            ref double dAngle_PWB, ref double O_omega)
        {
            double a = 0;

            // CBK, SCLZG, SCLZK, SCLZSK, SEJBK and SEJBC are converted to metres with dUnit
            // (0.001). SDDZC and XDDZC are read as they are and scaled inside the M and N formulas
            // below.
            double L1 = preconfiguration_Size.CBK * dUnit;
            double sclzg = preconfiguration_Size.SCLZG * dUnit;
            double sclzk = preconfiguration_Size.SCLZK * dUnit;
            double sclzsk = preconfiguration_Size.SCLZSK * dUnit;
            double sejbk = preconfiguration_Size.SEJBK * dUnit;
            double sejbc = preconfiguration_Size.SEJBC * dUnit;
            double sdddzc = preconfiguration_Size.SDDZC;
            double xdddzc = preconfiguration_Size.XDDZC;

            double X2 = 0;
            // ddR = asin(|H|·0.001 / (2·L1)). With H 1000 and CBK 2500 this is asin(1/5) ≈ 0.2014
            // rad. An |H| greater than 2·CBK makes it NaN.
            double ddR = System.Math.Asin(System.Math.Abs(sInfoModel.H * dUnit) / (2.0 * L1));

            // The local X2 is the horizontal position of the carrier point. The sign of H decides
            // whether Hj·sin(ddR) is subtracted or added. With H 0 it is (Cx − A)·0.001, so Cx
            // 3000 and A 300 give 2.7.
            if (sInfoModel.H > 0)
            {
                X2 = sInfoModel.Cx * dUnit - sInfoModel.Hj * dUnit * System.Math.Sin(ddR) - sInfoModel.A * dUnit * System.Math.Cos(ddR);
            }
            else if (sInfoModel.H < 0)
            {
                X2 = sInfoModel.Cx * dUnit + sInfoModel.Hj * dUnit * System.Math.Sin(ddR) - sInfoModel.A * dUnit * System.Math.Cos(ddR);
            }
            else
            {
                X2 = sInfoModel.Cx * dUnit - sInfoModel.A * dUnit;
            }

            // (M3, N3) and (M4, N4) belong to the upper and lower seats. Each is the seat base
            // (Xl·0.001·Hs·0.001, Hs·0.001) moved by SDDZC·0.001 or XDDZC·0.001 along (cos, −sin)
            // of the lean angle atan(Xl·0.001).
            double M3 = sInfoModel.Xl * sInfoModel.Hs * dUnit + System.Math.Cos(System.Math.Atan(sInfoModel.Xl * dUnit)) * sdddzc;
            double N3 = sInfoModel.Hs * dUnit - System.Math.Sin(System.Math.Atan(sInfoModel.Xl * dUnit)) * sdddzc * dUnit;
            double M4 = sInfoModel.Xl * sInfoModel.Hx * dUnit + System.Math.Cos(System.Math.Atan(sInfoModel.Xl * dUnit)) * xdddzc;
            double N4 = sInfoModel.Hx * dUnit - System.Math.Sin(System.Math.Atan(sInfoModel.Xl * dUnit)) * xdddzc * dUnit;

            M3 = M3 * dUnit;
            M4 = M4 * dUnit;

            // The branch depends on the height difference Hc − Hs in metres compared with SCLZG.
            // The cases are: at or above SCLZG (within 1 mm), strictly between 0 and SCLZG, and at
            // or below 0 (within 1 mm). A NaN difference matches none of them and leaves both ref
            // values as passed in.
            if ((sInfoModel.Hc - sInfoModel.Hs) * dUnit > sclzg || System.Math.Abs((sInfoModel.Hc - sInfoModel.Hs) * dUnit - sclzg) < 0.001)
            {
                double x5 = X2;
                double Y5 = sInfoModel.Hc * dUnit;
                double x6 = 0;
                double Y6 = 0;
                double Y7 = 0;
                if (bIsRotate)
                {
                    // a is the slope angle from the seat point to the carrier point (X2,
                    // Hc·0.001), less asin(SCLZG / distance), the angle that a side offset of
                    // SCLZG takes up at that distance.
                    a = System.Math.Atan((sInfoModel.Hc * dUnit - N3) / (X2 - M3)) - System.Math.Asin(sclzg / System.Math.Sqrt((M3 - X2) * (M3 - X2) + (sInfoModel.Hc * dUnit - N3) * (sInfoModel.Hc * dUnit - N3)));
                    x6 = x5 + System.Math.Cos(a) * sclzsk / 2;
                    Y6 = Y5 + System.Math.Sin(a) * sclzsk / 2;
                }
                else
                {
                    a = System.Math.Atan((sInfoModel.Hc * dUnit - sInfoModel.Hs * dUnit) / (X2 - M3)) - System.Math.Asin(sclzg / System.Math.Sqrt((M3 - X2) * (M3 - X2) + (sInfoModel.Hs * dUnit - sInfoModel.Hc * dUnit) * (sInfoModel.Hs * dUnit - sInfoModel.Hc * dUnit)));
                    x6 = x5 - System.Math.Cos(a) * sclzsk / 2;
                    Y6 = Y5 - System.Math.Sin(a) * sclzsk / 2;
                }

                // From the carrier point the calculation steps along the arm: half of SCLZSK
                // sideways to (x6, Y6), SCLZG across to (x7, Y7), back along the arm by DisBG to
                // (X8, Y8), and SEJBC across to (x9, y9). The lower arm angle is taken from that
                // last point.
                double x7 = x6 + System.Math.Sin(a) * sclzg;
                Y7 = Y6 - System.Math.Cos(a) * sclzg;

                // DisBG = X3 + SCLZK/2 − (X2 + SEJBK), in metres. With X3 1.2, SCLZK 0.1, X2 0.85
                // and SEJBK 0.05 it is 1.25 − 0.9 = 0.35.
                double DisBG = O_X3 + sclzk * 0.5 - (O_X2 + sejbk);

                double X8 = x7 - DisBG * System.Math.Cos(a);
                double Y8 = Y7 - DisBG * System.Math.Sin(a);

                double x9 = X8 + sejbc * System.Math.Sin(a);
                double y9 = Y8 - sejbc * System.Math.Cos(a);
                double d = System.Math.Asin(sejbc / System.Math.Sqrt((M4 - x9) * (M4 - x9) + (N4 - y9) * (N4 - y9)));
                double d2 = System.Math.Atan((y9 - N4) / (x9 - M4));
                // O_omega, the lower arm angle, is the slope angle from the lower seat point (M4,
                // N4) to (x9, y9), less asin(SEJBC / distance). This is the same tangent
                // construction used for a.
                O_omega = d2 - d;

                // This branch returns a as it is, while the other two return −a. The caller turns
                // the upper arm by the negative of the returned value.
                dAngle_PWB = a;
            }

            else if ((sInfoModel.Hc - sInfoModel.Hs) * dUnit > 0 && (sInfoModel.Hc - sInfoModel.Hs) * dUnit < sclzg)
            {
                double x5 = X2;
                double Y5 = sInfoModel.Hc * dUnit;

                double x6 = 0;
                double Y6 = 0;
                double Y7 = 0;

                if (bIsRotate)
                {
                    // Compared with the first branch, the sign of a and the directions of the
                    // sideways steps are reversed. bIsRotate again picks which side of the carrier
                    // point the half SCLZSK step goes.
                    a = -System.Math.Atan((sInfoModel.Hc * dUnit - sInfoModel.Hs * dUnit) / (X2 - M3)) + System.Math.Asin(sclzg / System.Math.Sqrt((M3 - X2) * (M3 - X2) + (sInfoModel.Hc * dUnit - sInfoModel.Hs * dUnit) * (sInfoModel.Hc * dUnit - sInfoModel.Hs * dUnit)));
                    x6 = x5 + System.Math.Cos(a) * sclzsk / 2;
                    Y6 = Y5 - System.Math.Sin(a) * sclzsk / 2;
                }
                else
                {
                    a = -System.Math.Atan((sInfoModel.Hc * dUnit - sInfoModel.Hs * dUnit) / (X2 - M3)) + System.Math.Asin(sclzg / System.Math.Sqrt((M3 - X2) * (M3 - X2) + (Y5 - N3) * (Y5 - N3)));
                    x6 = x5 - System.Math.Cos(a) * sclzsk / 2;
                    Y6 = Y5 + System.Math.Sin(a) * sclzsk / 2;
                }

                double x7 = x6 - System.Math.Sin(a) * sclzg;
                Y7 = Y6 - System.Math.Cos(a) * sclzg;

                double DisBG = O_X3 + sclzk * 0.5 - (O_X2 + sejbk);

                double X8 = x7 - DisBG * System.Math.Cos(a);
                double Y8 = Y7 + DisBG * System.Math.Sin(a);

                double x9 = X8 - sejbc * System.Math.Sin(a);
                double y9 = Y8 - sejbc * System.Math.Cos(a);
                double d = System.Math.Asin(sejbc / System.Math.Sqrt((M4 - x9) * (M4 - x9) + (N4 - y9) * (N4 - y9)));
                double d2 = System.Math.Atan((y9 - N4) / (x9 - M4));
                O_omega = d2 - d;

                dAngle_PWB = -a;
            }

            else if ((sInfoModel.Hc - sInfoModel.Hs) * dUnit < 0 || System.Math.Abs((sInfoModel.Hc - sInfoModel.Hs) * dUnit - 0) < 0.001)
            {
                double x5 = X2;
                double Y5 = sInfoModel.Hc * dUnit;
                double x6 = 0;
                double Y6 = 0;
                double Y7 = 0;
                if (bIsRotate)
                {
                    // Here the "正" formula puts Hs − Hc in the slope term. This is the only branch
                    // that takes the difference that way round.
                    a = System.Math.Atan((sInfoModel.Hs * dUnit - sInfoModel.Hc * dUnit) / (X2 - M3)) + System.Math.Asin(sclzg / System.Math.Sqrt((M3 - x5) * (M3 - x5) + (Y5 - N3) * (Y5 - N3)));
                    x6 = x5 + System.Math.Cos(a) * sclzsk / 2;
                    Y6 = Y5 - System.Math.Sin(a) * sclzsk / 2;
                }
                else
                {
                    a = -System.Math.Atan((sInfoModel.Hc * dUnit - sInfoModel.Hs * dUnit) / (X2 - M3)) + System.Math.Asin(sclzg / System.Math.Sqrt((M3 - X2) * (M3 - X2) + (Y5 - N3) * (Y5 - N3)));
                    x6 = x5 - System.Math.Cos(a) * sclzsk / 2;
                    Y6 = Y5 + System.Math.Sin(a) * sclzsk / 2;
                }

                double x7 = x6 - System.Math.Sin(a) * sclzg;
                Y7 = Y6 - System.Math.Cos(a) * sclzg;

                double DisBG = O_X3 + sclzk * 0.5 - (O_X2 + sejbk);

                double X8 = x7 - DisBG * System.Math.Cos(a);
                double Y8 = Y7 + DisBG * System.Math.Sin(a);

                double x9 = X8 - sejbc * System.Math.Sin(a);
                double y9 = Y8 - sejbc * System.Math.Cos(a);
                double d = System.Math.Asin(sejbc / System.Math.Sqrt((M4 - x9) * (M4 - x9) + (N4 - y9) * (N4 - y9)));
                double d2 = System.Math.Atan((y9 - N4) / (x9 - M4));
                O_omega = d2 - d;

                dAngle_PWB = -a;
            }
        }

        /// <summary>
        /// 接触线和承力索连接的索
        /// </summary>
        /// <param name="cantactPoints"></param>
        /// <param name="carrierPoints"></param>
        private void CreateCable(List<DPoint3d> cantactPoints, List<DPoint3d> carrierPoints)
        {
            // Both lists belong to the caller and are sorted in place by X, which orders the
            // points by column. The carrier list is also extended further down.
            cantactPoints.Sort((DPoint3d a, DPoint3d b) => { return a.X.CompareTo(b.X); });
            carrierPoints.Sort((DPoint3d a, DPoint3d b) => { return a.X.CompareTo(b.X); });
            List<DPoint3d> carrierPoint2 = new List<DPoint3d>();
            List<DPoint3d> cantactPoint2 = new List<DPoint3d>();

            // Every third point from index 1 is taken, the middle of each group of three, while i
            // stays below Count − 1. With nine points (three columns), indices 1, 4 and 7 are
            // kept.
            for (int i = 1; i < cantactPoints.Count - 1; i += 3)
            {
                cantactPoint2.Add(cantactPoints[i]);
            }

            for (int i = 1; i < carrierPoints.Count - 1; i += 3)
            {
                carrierPoint2.Add(carrierPoints[i]);
            }

            List<DPoint3d> elasticPoints = new List<DPoint3d>();

            // The contact wire is built through all contact points as an alignment and a corridor
            // with the "接触线01" template from line.itl, over the whole alignment length. Only the
            // exported mesh surfaces are added to the model; the corridor and alignment are
            // deleted afterwards.
            LinearEntity2dInPlan alignment = AlignmentUtil.CreateAlignmentByPointsAndElements(ActiveObjectSpace, Model, cantactPoints, "ocl", "Alignment\\Geom_Baseline");
            ActiveObjectSpace.StartTransientMode();
            Corridor corridor = KSJ.SDK.CivilCorridor.CorridorTools.NewCorridor(alignment, alignment.Name, ActiveObjectSpace, Model);
            ActiveObjectSpace.PersistChanges(corridor);
            string itlPath = Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
            CorridorTools.AddCorridorDrop(corridor, itlPath, "接触线01", 0, alignment.PlanGeometry.Length, 20, ActiveObjectSpace, Model);
            ActiveObjectSpace.PersistTransients();

            foreach (GeometricEntity item in corridor.GetGeometricEntitiesForExport())
            {
                if (item is MeshSurfaceEntity)
                {
                    Element ele = KSJPresentationEnabler.GetElementByObjectKey(ActiveObjectSpace.GetObjectKey(item));
                    if (ele != null)
                    {
                        ele.AddToModel();
                    }
                }
            }

            KSJDomainModelManager.DeleteKSJObject(ActiveObjectSpace, corridor);
            KSJDomainModelManager.DeleteKSJObject(ActiveObjectSpace, alignment);


            string cablecellFile;
            {
                // The hanger clip cells come from a second library, attached here.
                cablecellFile = EBDSystem.Instance.DgnlibTempaltePath + "\\隧外区间接触网族库文件\\5、接触悬挂\\线夹\\吊弦及弹性吊索线夹.dgnlib";
                KSJCell.AttachLibrary(cablecellFile);

                // A span between consecutive sampled contact points that is shorter than 10 gets
                // no hangers.
                for (int i = 0; i < cantactPoint2.Count - 1; i++)
                {
                    DPoint3d a = cantactPoint2[i];
                    DPoint3d b = cantactPoint2[i + 1];

                    double dis = a.Distance(b);
                    if (dis >= 10)
                    {
                        // Six hangers per span: the first is 5 from the start and the rest are
                        // spaced by (dis − 10)/5, so the last is 5 from the end. For a span of 50
                        // the spacing is 8, and hangers fall at 5, 13, 21, 29, 37 and 45.
                        int count = 6;
                        // The first span starts "简单" and later spans start "弹性". The last span
                        // ends "简单" and earlier spans end "弹性". These choices add the extra sling
                        // points below.
                        string name1 = @"简单";
                        if (i > 0)
                        {
                            name1 = @"弹性";
                        }

                        string name2 = @"弹性";
                        if (i + 1 == cantactPoint2.Count - 1)
                        {
                            name2 = "简单";
                        }

                        double hangerDis = (dis - 10) / (count - 2 + 1);

                        DVector3d vDir = new DVector3d(a, b);
                        vDir.NormalizeInPlace();

                        // Carrier points with the same index bound the matching carrier span. Its
                        // length dis1 and its end heights feed the sag.
                        DPoint3d a1 = carrierPoint2[i];
                        DPoint3d b1 = carrierPoint2[i + 1];

                        double dis1 = a1.Distance(b1);

                        //生成索
                        for (int n = 1; n < count + 1; n++)
                        {
                            double hangerdis = hangerDis;

                            if (n == 1)
                            {
                                hangerdis = 5;//第一个吊弦点距离起点5m
                            }
                            else
                            {
                                hangerdis = 5 + hangerDis * (n - 1);
                            }

                            // hH is the sag below the carrier start height at this distance. p3,
                            // the hanger top, is straight above p2 at that height.
                            double hH = GetCableInfos(hangerdis, dis1, a1.Z, b1.Z, 0);

                            DPoint3d p2 = DPoint3d.Add(a, vDir, hangerdis);

                            DPoint3d p3 = p2;
                            p3.Z = a1.Z - hH;

                            // At an elastic end, the first or last hanger top is lowered 0.15
                            // below the sag taken 9 from that end. A point 0.05 below that sag is
                            // added as a carrier point, and both points go to elasticPoints for
                            // the sling.
                            if (n == 1 && name1 == "弹性")//安装弹性吊索时不直接相连添加两个索吊检点
                            {
                                DPoint3d p5 = DPoint3d.Add(a, vDir, 9);
                                hH = GetCableInfos(9, dis1, a1.Z, b1.Z, 0);
                                p5.Z = a1.Z - hH - 0.05;

                                p3.Z = a1.Z - hH - 0.05 - 0.1;
                                carrierPoints.Add(p5);
                                elasticPoints.Add(p5);
                                elasticPoints.Add(p3);
                            }
                            else if (n == count && name2 == "弹性")//安装弹性吊索时不直接相连添加两个索吊检点
                            {
                                DPoint3d p5 = DPoint3d.Add(a, vDir, dis1 - 9);
                                hH = GetCableInfos(dis1 - 9, dis1, a1.Z, b1.Z, 0);
                                p5.Z = a1.Z - hH - 0.05;

                                p3.Z = a1.Z - hH - 0.05 - 0.1;
                                carrierPoints.Add(p5);
                                elasticPoints.Add(p5);
                                elasticPoints.Add(p3);
                            }
                            else if (name1 == "弹性")
                            {
                                // On spans that start "弹性", the other hanger tops are set 0.05
                                // lower.
                                p3.Z -= 0.05;
                                carrierPoints.Add(p3);
                            }
                            else
                            {
                                // Every hanger top is appended to the caller's carrier list, so
                                // the carrier wire built at the end passes through them.
                                carrierPoints.Add(p3);
                            }

                            Element element;
                            Element element1;
                            Element dangEle;

                            //索夹
                            element = KSJCell.CreateCellFromLib("接触线吊弦线夹", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, cablecellFile);

                            if (element != null)
                            {
                                MSUtil.Rotate(element, RotateType.Z, DPoint3d.Zero, 0);
                                MSUtil.Move(element, p2);
                                element.AddToModel();
                            }

                            // p2 and p3 are read again as the clips' P0 points, so the hanger wire
                            // of radius 0.002 joins the clips rather than the computed points.
                            p2 = MSUtil.GetBasePointOfCellByCellName(element, "P0");

                            element1 = KSJCell.CreateCellFromLib("承力索吊弦线夹", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, cablecellFile);

                            if (element1 != null)
                            {
                                MSUtil.Rotate(element1, RotateType.Z, DPoint3d.Zero, 0);
                                MSUtil.Move(element1, p3);
                                element1.AddToModel();

                            }

                            p3 = MSUtil.GetBasePointOfCellByCellName(element1, "P0");

                            // The hanger profile uses the identity frame, a circle lying in XY,
                            // for a path that runs mostly up and down.
                            Element ele = KSJApplication.CreateCircleElement1(p2, 0.002, DMatrix3d.Identity, 0);
                            Element ele1 = KSJApplication.CreateLineElement2(p2, p3);
                            dangEle = KSJApplication.SweepProfileAlongPath3(ele, ele1);
                            if (dangEle != null)
                            {
                                dangEle.AddToModel();
                            }
                        }
                    }
                }
            }

            elasticPoints.Sort((DPoint3d a, DPoint3d b) => { return a.X.CompareTo(b.X); });
            // Elastic points come in groups of four per sling: top, bottom, and the matching pair
            // at the other end. They are sorted by X and consumed four at a time, and no sling is
            // drawn unless at least four points exist.
            if (elasticPoints.Count >= 4)
            {
                //绘制锚线
                for (int n = 0; n < elasticPoints.Count - 3; n += 4)
                {
                    // Each sling's profile circle is framed from the direction between its first
                    // two points, and its clips go on its first and fourth points. The bound n <
                    // Count − 3 keeps n + 3 inside the list.
                    DPoint3d startpoint = elasticPoints[n];
                    DPoint3d endpoint = elasticPoints[n + 1];


                    DVector3d vector = startpoint - endpoint;
                    vector.NormalizeInPlace();
                    DMatrix3d matrix3D = DMatrix3d.FromColumns(vector.CrossProduct(DVector3d.UnitZ), DVector3d.UnitZ, vector);
                    var circle = KSJApplication.CreateCircleElement1(startpoint, 0.0035, matrix3D);

                    var zxsLine = KSJApplication.CreateLineElement1(new List<DPoint3d>() { elasticPoints[n], elasticPoints[n + 1], elasticPoints[n + 2], elasticPoints[n + 3] });

                    Element zxsEle = KSJApplication.SweepProfileAlongPath3(circle, zxsLine);
                    if (zxsEle != null)
                    {
                        zxsEle.AddToModel();
                    }

                    //弹性吊索线夹
                    Element downelement1 = KSJCell.CreateCellFromLib("弹性吊索线夹", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, cablecellFile);
                    if (downelement1 != null)
                    {
                        MSUtil.Rotate(downelement1, RotateType.Z, DPoint3d.Zero, 0);
                        MSUtil.Move(downelement1, elasticPoints[n]);
                        downelement1.AddToModel();
                    }

                    //弹性吊索线夹
                    Element downelement2 = KSJCell.CreateCellFromLib("弹性吊索线夹", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, cablecellFile);
                    if (downelement2 != null)
                    {
                        MSUtil.Rotate(downelement2, RotateType.Z, DPoint3d.Zero, 0);
                        MSUtil.Move(downelement2, elasticPoints[n + 3]);
                        downelement2.AddToModel();
                    }
                }
            }

            // Hanger tops and sling points were appended unsorted, so the list is sorted by X
            // again before the carrier wire alignment is built.
            carrierPoints.Sort((DPoint3d a, DPoint3d b) => { return a.X.CompareTo(b.X); });

            //承力索
            {
                // The carrier wire repeats the contact wire steps with the "承力索" template:
                // alignment, corridor, mesh export, then deletion of the corridor and alignment.
                LinearEntity2dInPlan alignment3 = AlignmentUtil.CreateAlignmentByPointsAndElements(ActiveObjectSpace, Model, carrierPoints, "ocl", "Alignment\\Geom_Baseline");
                ActiveObjectSpace.StartTransientMode();

                Corridor corridor1 = KSJ.SDK.CivilCorridor.CorridorTools.NewCorridor(alignment3, alignment3.Name, ActiveObjectSpace, Model);
                ActiveObjectSpace.PersistChanges(corridor1);
                string itlfile = Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "line.itl");

                CorridorTools.AddCorridorDrop(corridor1, itlfile, "承力索", 0, alignment3.PlanGeometry.Length, 20, ActiveObjectSpace, Model);
                ActiveObjectSpace.PersistTransients();

                foreach (GeometricEntity item in corridor1.GetGeometricEntitiesForExport())
                {
                    if (item is MeshSurfaceEntity)
                    {
                        Element ele = KSJPresentationEnabler.GetElementByObjectKey(ActiveObjectSpace.GetObjectKey(item));
                        if (ele != null)
                        {
                            ele.AddToModel();
                        }
                    }
                }

                KSJDomainModelManager.DeleteKSJObject(ActiveObjectSpace, corridor1);
                KSJDomainModelManager.DeleteKSJObject(ActiveObjectSpace, alignment3);
            }
        }

        /// <summary>
        /// 计算索的弧垂点
        /// </summary>
        /// <param name="x"></param>
        /// <param name="L"></param>
        /// <param name="H1"></param>
        /// <param name="H2"></param>
        /// <param name="nType"></param>
        /// <returns></returns>
        public double GetCableInfos(double x, double L, double H1, double H2, int nType)
        {
            // Returns the drop below H1 at distance x on a span of length L: a parabolic sag
            // E·x·(L−x)/(2·T0) plus the straight fall (H1 − H2)·x/L. With x 5, L 50 and level
            // ends, 2.4·5·45/4000 = 0.135; with H1 0.5 above H2 it is 0.185. E and T0 stay 2.4 and
            // 2000 for any nType, and an L of 0 gives a non-finite result.
            double E = 2.4;
            double T0 = 2000;
            if (nType == 0)
            {
                E = 2.4;
                T0 = 2000;
            }
            return E * x * (L - x) / (2.0 * T0) + (H1 - H2) * x / L;
        }

        /// <summary>
        /// 添加视图: one drawing model per column, named by the column code, holding a copy of the
        /// column's assembly seen from the side (X across, Z up), a dimension line with its
        /// length for each DimInfos, and the column's scene and preconfiguration values as text
        /// under the assembly. A model of that name already there is left as it is.
        /// </summary>
        private void OutDrawing(Element element, string columnCode, List<DimInfos> lstDim, List<SceneInfos> lstSceneInfos, List<PreconfigurationInfos> lstPreconfigurationInfos, string navFilePath)
        {
            // Nothing is drawn for a null assembly or when a model with this column code already
            // exists; Ishave shows a message in that case.
            if (element == null || Ishave(columnCode))
            {
                return;
            }
            DgnModelStatus status;
            // A null model from the create call ends the method before anything is drawn.
            DgnModel drawing = GeneralUtil.ActiveFile.CreateNewModel(out status, columnCode, DgnModelType.Drawing, false, null);
            if (drawing == null)
            {
                return;
            }
            // The copy is moved back onto the column's own XZ plane (the caller leaves it
            // column_num·50 along Y), so the sheet is flat.
            Element copy = element.Clone();
            MSUtil.Move(copy, new DPoint3d(0, -((DisplayableElement)element).Origin.Y, 0));
            List<Element> parts = new List<Element>() { copy };
            // Dimensions stand off their pipe, 0.12 m per step in the order given:
            // above the upper pipe (nType 0) and the positioning tube (2), below the lower pipe (1).
            Dictionary<int, int> steps = new Dictionary<int, int>();
            foreach (DimInfos dim in lstDim)
            {
                // Steps are counted separately for each nType, in list order. The first upper-arm
                // dimension is step 1 at 0.12, and the second is step 2 at 0.24.
                int step = steps.ContainsKey(dim.nType) ? steps[dim.nType] + 1 : 1;
                steps[dim.nType] = step;
                DVector3d along = dim.ptEnd - dim.ptStart;
                along.NormalizeInPlace();
                // side is the pipe direction turned a quarter within the XZ plane. For a level
                // pipe along +X it is (0, 0, 1), so types 0 and 2 go up and type 1, with its
                // negative factor, goes down.
                DVector3d side = new DVector3d(-along.Z, 0, along.X) * (dim.nType == 1 ? -0.12 * step : 0.12 * step);
                DPoint3d a = DPoint3d.Add(dim.ptStart, side, 1), b = DPoint3d.Add(dim.ptEnd, side, 1);
                // Each dimension is a four-point line: out from the start, along the offset, and
                // back in to the end.
                parts.Add(KSJApplication.CreateLineElement1(new List<DPoint3d>() { dim.ptStart, a, b, dim.ptEnd }));
                // The label is the length in millimetres rounded to a whole number, so 849.6 shows
                // as 850. It sits 0.015 above the middle of the offset line, with height 0.05.
                parts.Add(new TextElement(dim.dLength.ToString("0"), (a + b) * 0.5 + new DVector3d(0, 0, 0.015), 0.05));
            }
            // The text lines are the column code, then two lines for each matching site record and
            // one for each matching preconfiguration record, with all values as stored.
            List<string> texts = new List<string>() { "支柱号: " + columnCode };
            foreach (SceneInfos scene in lstSceneInfos.FindAll(x => x.ColumnCode == columnCode))
            {
                texts.Add(string.Format("接触线高度差 {0}  导线支撑高度差 {1}  Hs {2}  Hx {3}", scene.CantactHigh, scene.a, scene.Hs, scene.Hx));
                texts.Add(string.Format("跨中弛度 {0}  支柱高度 {1}", scene.Xl, scene.H));
            }
            foreach (PreconfigurationInfos info in lstPreconfigurationInfos.FindAll(x => x.ColumnCode == columnCode))
            {
                texts.Add(string.Format("L4 {0}  L5 {1}  X11 {2}", info.L4, info.L5, info.X11));
            }
            // The text block starts 0.5 m under the lowest dimensioned point or the lower base (Hx, mm).
            double top = lstDim.Select(d => Math.Min(d.ptStart.Z, d.ptEnd.Z)).Concat(lstSceneInfos.FindAll(x => x.ColumnCode == columnCode).Select(x => x.Hx * 0.001)).DefaultIfEmpty(0).Min() - 0.5;
            // Because of DefaultIfEmpty(0), a column with no dimensions and no site record starts
            // its text at −0.5. Lines go down 0.2 apart with height 0.1, all at X 0.
            for (int i = 0; i < texts.Count; i++)
            {
                parts.Add(new TextElement(texts[i], new DPoint3d(0, 0, top - 0.2 * i), 0.1));
            }
            // The new model is activated before the parts are added, and the 3D view is made
            // active again at the end.
            KSJModel.ActivateAndDisplay(columnCode);
            // A quarter turn about X lays the upright XZ plane of the assembly onto the sheet.
            foreach (Element part in parts)
            {
                MSUtil.Rotate(part, RotateType.X, DPoint3d.Zero, -Math.PI / 2);
                part.AddToModel();
            }
            KSJView.MakeThreeDViewActive();
        }

        /// <summary>
        /// Compares the name exactly, including case, with every model in the active design file.
        /// Each match shows a message box, and the result is true if any model matched.
        /// </summary>
        private bool Ishave(string name)
        {
            bool flag = false;
            foreach (Bentley.Interop.MicroStationDGN.ModelReference item in GeneralUtil.ComApp.ActiveDesignFile.Models)
            {
                if (name == item.Name)
                {
                    MessageBox.Show("此model名:" + name + "已存在");
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// 导出零件信息到excel
        /// </summary>
        /// <param name="fullPath"></param>
        /// <param name="lstStatisticsInfos"></param>
        private void ExportExcel(string fullPath, List<StatisticsInfos> lstStatisticsInfos)
        {
            // The file is named by the last record's anchor code and goes into the folder of the
            // overhead-line file; a code A01 gives A01.xlsx there.
            string name = mAnchorCode + ".xlsx";

            fullPath = Path.GetDirectoryName(fullPath);
            fullPath = fullPath + "\\" + name;



            // The template spreadsheet is copied over any existing file of the target name, since
            // overwrite is true.
            string filePath = Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "腕臂预配零件统计.xlsx");
            if (!Directory.Exists(filePath))
            {
                //根据工区组成文件
                File.Copy(filePath, fullPath, true);
            }
            else
            {
                File.Copy(filePath, fullPath, true);
            }

            List<OpenExcelCell> cells = new List<OpenExcelCell>();

            // Rows 1 to 3 of column 2 hold the project name, the rail point name and the anchor
            // code. The part rows start at row 5.
            OpenExcelCell openExcelCell = new OpenExcelCell(1, 2, ProjectManager.Instance.ActiveProject.ProjectName);
            cells.Add(openExcelCell);
            openExcelCell = new OpenExcelCell(2, 2, ProjectManager.Instance.ActiveRailPoint.RailPointName);
            cells.Add(openExcelCell);

            openExcelCell = new OpenExcelCell(3, 2, mAnchorCode);
            cells.Add(openExcelCell);

            List<StatisticsInfos> statisticsInfosShow = new List<StatisticsInfos>();
            // Entries are grouped by part name and counted, so four entries with the same name
            // become one row with count 4. The rows are then sorted by name.
            var groups = lstStatisticsInfos.GroupBy(p => p.PartName).ToList();
            foreach (var item in groups)
            {
                StatisticsInfos statisticsInfos = new StatisticsInfos();
                statisticsInfos.PartName = item.Key;
                statisticsInfos.PartNum = item.ToList().Count;
                statisticsInfosShow.Add(statisticsInfos);
            }
            statisticsInfosShow.Sort((StatisticsInfos a, StatisticsInfos b) => { return a.PartName.CompareTo(b.PartName); });
            // Row n holds part number n − 5, with the name in column 1 and the count in column 2.
            // Three parts fill rows 5, 6 and 7.
            for (int n = 5; n < statisticsInfosShow.Count + 5; n++)
            {
                openExcelCell = new OpenExcelCell((uint)n, 1, statisticsInfosShow[n - 5].PartName);
                cells.Add(openExcelCell);
                openExcelCell = new OpenExcelCell((uint)n, 2, statisticsInfosShow[n - 5].PartNum.ToString());
                cells.Add(openExcelCell);
            }

            // All cells are written to "Sheet1" of the copied file in a single call.
            OpenExcelTools.SetCellsValue(fullPath, "Sheet1", cells.ToArray());
        }

        /// <summary>
        /// IDgnECInstance
        /// </summary>
        /// <param name="element">要获取的元素</param>
        /// <returns></returns>
        public static List<IDgnECInstance> GetECInstanceFromElement(Element element)
        {
            // Returns the element's EC instances, including owned ones. The result is null when no
            // file is active or the query throws.
            try
            {
                if (Session.Instance.GetActiveDgnFile() == null) return null;
                DgnECManager manager = DgnECManager.Manager;
                return manager.GetElementProperties(element, ECQueryProcessFlags.IncludeLevelDisplayRule | ECQueryProcessFlags.IncludeOwnedInstances).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 根据itemTypeName直接获取ECInstance
        /// </summary>
        /// <param name="element"></param>
        /// <param name="itemTypeName"></param>
        /// <returns></returns>
        public IDgnECInstance GetECInstanceFromElement(Element element, string itemTypeName)
        {
            // Only cell headers are searched. Each child's instances are checked, and the first
            // one whose class display label equals itemTypeName is returned. Non-cells, and cells
            // with no match, give null.
            if (element is CellHeaderElement)
            {
                var celleles = (element as CellHeaderElement).GetChildren().ToList();
                foreach (var item in celleles)
                {
                    foreach (var i in GetECInstanceFromElement(item))
                    {
                        if (i.ClassDefinition.DisplayLabel == itemTypeName)
                        {
                            return i;
                        }
                    }
                }
                return null;
            }
            return null;
        }
        /// <summary>
        /// 获取属性值，如火灾区间
        /// </summary> 
        public object GetValue(IDgnECInstance instance, string propertyName)
        {
            // Goes through the class properties, including inherited ones, and returns the native
            // value of the first property whose display label matches and that has a value;
            // changes are written on the instance before that return. When none matches, the
            // result is the boxed value false, not null.
            foreach (var item in instance.ClassDefinition.Properties(true))
            {
                if (item.DisplayLabel == propertyName)
                {
                    var value = instance.FindPropertyValue(item.Name, false, false, false, false);
                    if (value != null)
                    {
                        instance.WriteChanges();
                        return value.NativeValue;
                    }
                }
            }
            return false;
        }
    }
}

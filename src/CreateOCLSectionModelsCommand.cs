/*
 * A MicroStation key-in command that places mast-and-bracket overhead line models along their
 * routes as soon as it is installed. PersistForState needs an active rail point whose
 * overhead-line nav file has a code. It loads that rail point's mast records and groups them by
 * route. For each route it resolves the plan alignment, deletes preset column items with a
 * matching ColumnCode, and builds each mast's cells. The cells are moved onto the route at the
 * mast's offset, rotated across the track and added to the model. Text lines collected along the
 * way are written to a file beside the design file, which is then opened.
 */
using System;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.Interop.MicroStationDGN;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.ItemType;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using KSJ.PublicFunc;
using KSJ.SDK.CivilCorridor;
using KSJ.SDK.CivilNet;
using KSJ.SDK.DomainModel;
using KSJ.SDK.MstnNet;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Diagnostics;
using KSJ.SDK.PlatformNET.ItemType;
using KSJ.SDK.Command.KSJCommand;
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.Objects;
using KSJ.SDK.Tools;
using Element = Bentley.DgnPlatformNET.Elements.Element;

namespace milavan.BIMDesign.OCL
{
    class CreateOCLSectionModelsCommand : KSJGeometryCommand
    {
        private const string COMMAND_STRING = "EBDOCLCmd CreateOCLSectionModels";

        public CreateOCLSectionModelsCommand()
            : base("CreateOCLSectionModels")
        {
        }

        /// <summary>
        /// Lets a derived command register under another name and override IsStation.
        /// </summary>
        protected CreateOCLSectionModelsCommand(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Whether the masts are placed as station masts (see PublicFunMethods.CreateOCLModel).
        /// </summary>
        protected virtual bool IsStation
        {
            get
            {
                return false;
            }
        }

        protected override void OnBeforeRestartCommand()
        {
        }
        protected override string KeyIn
        {
            get
            {
                return COMMAND_STRING;
            }
        }
        public static string KeyInCommand
        {
            get
            {
                return COMMAND_STRING;
            }
        }
        protected override void OnExit()
        {
        }

        protected override void ProcessInstallParams(string unparsedParams)
        {
            if (string.IsNullOrEmpty(unparsedParams))
            {
            }
        }

        /// <summary>
        /// Returns null for an unknown route code rather than an empty route.
        /// </summary>
        private route GetRoute(string route_code)
        {
            route r = new route();
            if (!r.Exists(route_code))
            {
                return null;
            }
            r.GetModel(route_code);
            return r;
        }

        protected override void MoveToNextState()
        {
        }

        protected override bool OnInstall()
        {
            // The whole placement runs synchronously before Exit, so the command ends after a
            // single pass.
            this.SetPrerequisites(true);
            this.PersistForState();
            this.Exit();
            return true;
        }

        /// <summary>
        /// 得到旋转后的矩阵
        /// </summary>
        /// <returns></returns>
        private Matrix3d GetMatrix(LinearEntity2dInPlan road, double dis)
        {
            // Returns the zero matrix when there is no road or base geometry.
            Matrix3d result = GeneralUtil.ComApp.Matrix3dZero();
            if (road == null || road.BaseGeometry == null)
            {
                return result;
            }
            //获取路线当前里程点处的三维方向向量
            DVector3d tVector = road.BaseGeometry.GetPointAtDistanceOffset(dis, 0).NormalVector;
            //创建原始向量点
            Point3d tPoint3dOri = GeneralUtil.ComApp.Point3dFromXYZ(1, 0, 0);
            //创建用于旋转的向量点
            Point3d tPoint3dSub = GeneralUtil.ComApp.Point3dFromXYZ(tVector.X, tVector.Y, tVector.Z);
            //将获取到的三维空间向量的x，y，z方向都乘以-1
            tPoint3dSub.X *= -1;
            tPoint3dSub.Y *= -1;
            tPoint3dSub.Z *= -1;
            //利用原始向量和其三维向量求得其旋转后的矩阵
            result = GeneralUtil.ComApp.Matrix3dFromRotationBetweenVectors(ref tPoint3dOri, ref tPoint3dSub);
            return result;
        }

        /// <summary>
        /// Reads the cell's snap origin in UORs, divides it by UnitUtil.UORsPerMeter, and passes pt
        /// minus that origin to MSUtil.Move, so pt is expected in meters. For example, with 10000
        /// UORs per meter an origin of (20000,0,0) becomes (2,0,0), and a pt of (5,1,0) gives
        /// (3,1,0). Elements that are neither cell headers nor shared cells are left untouched.
        /// </summary>
        private void Movecell(Element cell, DPoint3d pt)
        {
            if (cell is CellHeaderElement)
            {
                DPoint3d originPt;
                ((cell as CellHeaderElement) as DisplayableElement).GetSnapOrigin(out originPt);
                CellHeaderElement tempCell = (cell as CellHeaderElement);
                originPt *= (1 / UnitUtil.UORsPerMeter);
                DPoint3d newPt = pt - originPt;
                MSUtil.Move(tempCell, newPt);
            }
            else if (cell is SharedCellElement)
            {
                //在这仅判断共享单元的情况，目前底座板的定位点需通过sharecell创建
                DPoint3d originPt;
                ((cell as SharedCellElement) as DisplayableElement).GetSnapOrigin(out originPt);
                SharedCellElement tempCell = (cell as SharedCellElement);
                originPt *= (1 / UnitUtil.UORsPerMeter);
                DPoint3d newPt = pt - originPt;
                MSUtil.Move(tempCell, newPt);
            }
        }

        /// <summary>
        /// Deletes every cell header and shared cell in the active model, whether or not this
        /// command created it.
        /// </summary>
        public void ClearCells()
        {
            List<Element> eleList = Session.Instance.GetActiveDgnModel().GetGraphicElements().ToList();
            if (eleList == null)
            {
                return;
            }
            for (int i = 0; i < eleList.Count; i++)
            {
                Element ele = eleList[i];
                if (ele.ElementType == Bentley.DgnPlatformNET.MSElementType.CellHeader || ele.ElementType == Bentley.DgnPlatformNET.MSElementType.SharedCell)
                {
                    ele.DeleteFromModel();
                }
            }
        }

        private void PersistForState()
        {
            try
            {
                NavRailPointObject tempRailPointObj = ProjectManager.Instance.ActiveRailPoint;
                // Without an active rail point the command ends silently and places nothing.
                if (tempRailPointObj == null)
                {
                    return;
                }
                NavFileObject tempNavFileObj = tempRailPointObj.GetNavFileObjectFromActiveDgnFile(Core.EBDEnum.CivilTypes.OverheadLine);
                // A nav file of type OverheadLine with a non-empty milavanCode must exist in the
                // active DGN file.
                if (tempNavFileObj == null || string.IsNullOrEmpty(tempNavFileObj.milavanCode))
                {
                    return;
                }
                // Records are loaded by the active rail point code. An empty result ends the
                // command.
                List<MastAndBracketModel> mastAndBracketModels = new MastAndBracketModel().GetMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode);
                if (mastAndBracketModels.Count == 0)
                {
                    return;
                }
                List<OCLProjectInfosItemType> projectInfoList = new List<OCLProjectInfosItemType>();
                // Project info items are collected once, before the mast loop, so each mast can
                // match its preset column items by ColumnCode.
                foreach (Bentley.DgnPlatformNET.DgnEC.IDgnECInstance ins in KSJItemType.FindAllInstance<OCLProjectInfosItemType>(Session.Instance.GetActiveDgnModel()))
                {
                    OCLProjectInfosItemType temp = new OCLProjectInfosItemType(ins);
                    temp.Detach();
                    projectInfoList.Add(temp);
                }
                List<string> routeCodeList = new List<string>();
                // Collects distinct route codes in first-seen order. For example, records on
                // routes A, B, A give [A, B].
                foreach (var item in mastAndBracketModels)
                {
                    if (!routeCodeList.Contains(item.CorrespondingRoute))
                    {
                        routeCodeList.Add(item.CorrespondingRoute);
                    }
                }
                List<string> strDataList = new List<string>();
                foreach (string routeCode in routeCodeList)
                {
                    LinearEntity2dInPlan road = null;
                    // The route code is used as the alignment name in Model. A route without a
                    // plan alignment is skipped together with all its masts.
                    road = LinearEntityTools.GetLinearEntityFromName(routeCode, Model) as LinearEntity2dInPlan;
                    if (road == null)
                    {
                        continue;
                    }
                    List<MastAndBracketModel> mastAndBracketModel = mastAndBracketModels.FindAll(a => a.CorrespondingRoute == routeCode);
                    if (mastAndBracketModel.Count == 0)
                    {
                        continue;
                    }
                    KSJProgressBar.StartProgressBar(string.Format("正在放置股道{0}的隧外接触网模型……", routeCode), 0, mastAndBracketModel.Count);
                    for (int i = 0; i < mastAndBracketModel.Count; ++i)
                    {
                        foreach (OCLProjectInfosItemType tempItem in projectInfoList)//先清除预置的定位柱组件
                        {
                            // Every item with the mast's ColumnCode is deleted, so duplicates are
                            // all removed. Null entries are skipped.
                            if (tempItem == null || tempItem.ColumnCode != mastAndBracketModel[i].ColumnCode)
                            {
                                continue;
                            }
                            tempItem.ItemTypeElement.DeleteFromModel();
                        }
                        // CreateOCLModel builds one mast's cells and may append lines to
                        // strDataList. That list is shared across all routes and is written out
                        // only at the end.
                        List<Element> cellList = PublicFunMethods.CreateOCLModel(mastAndBracketModel[i], ref strDataList, IsStation);
                        if (cellList.Count > 0)
                        {
                            // The side of the track comes from the sign of Cx. A negative offset
                            // gives -1; zero or a positive offset gives 1.
                            int xDirection = 1;
                            if (mastAndBracketModel[i].Cx < 0)
                            {
                                xDirection = -1;
                            }
                            // The mast's station string is turned into a distance along the road.
                            // The tangent and the 3D point are both taken at that distance, offset
                            // by Cx.
                            double dis = StationEquationTools.GetDistanceFromStationString(road, mastAndBracketModel[i].Station);
                            double tempZ = 0;
                            double tangent = AlignmentUtil.GetLinearPointAtThreeDSpace(road, dis, mastAndBracketModel[i].Cx, ref tempZ).TangentDirection;
                            DPoint3d centerPoint = AlignmentUtil.GetPointAtThreeDSpace(road, dis, mastAndBracketModel[i].Cx);
                            foreach (Element cell in cellList)
                            {
                                // Each cell is moved to the offset point, 0.30 lower in Z, before
                                // it is rotated.
                                MSUtil.Move(cell, new DPoint3d(centerPoint.X, centerPoint.Y, centerPoint.Z - 0.30));
                                // The cell turns about Z through centerPoint, not through the
                                // lowered point. The angle is tangent plus or minus π/2, so a cell
                                // with tangent 0 and Cx of -3 turns by -π/2, and with Cx of 3 by
                                // +π/2. The cell is added to the model only after both transforms.
                                MSUtil.Rotate(cell, (int)Bentley.Interop.MicroStationDGN.MsdCoordAxis.msdCoordAxisZ, centerPoint, tangent + xDirection * System.Math.PI * 0.5);
                                cell.AddToModel();
                            }
                        }
                        // Reports masts done on this route, from 1 up to the count passed to
                        // StartProgressBar.
                        KSJProgressBar.UpdateProgressBar(i + 1, "");
                    }
                    KSJProgressBar.EndProgressBar();
                    // The view is refitted after each route, not once at the end.
                    KSJKeyIn.KeyIn("EBDCmd FitAllView");
                }
                // The text file is written only when at least one line was collected. It takes the
                // design file's path with a .txt extension, overwrites any existing file, and uses
                // the system default encoding. Process.Start then opens it with its associated
                // program.
                if (strDataList.Count > 0)
                {
                    //创建数据文件
                    string strFileName = GeneralUtil.ComApp.ActiveDesignFile.FullName;
                    strFileName = Path.ChangeExtension(strFileName, "txt");
                    FileStream fs = new FileStream(strFileName, FileMode.Create);
                    StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Default);
                    foreach (string str in strDataList)
                    {
                        sw.WriteLine(str);
                    }
                    sw.Flush();
                    sw.Close();
                    fs.Close();
                    //打开文件
                    Process.Start(strFileName);
                }
            }
            catch (Exception ex)
            {
                // Closes any open progress bar on failure. Cells already added to the model before
                // the exception stay in place.
                KSJProgressBar.EndProgressBar();
                MessageCenter.Instance.ShowErrorMessage("创建接触网模型失败", ex.Message, true);
            }
        }
    }
}

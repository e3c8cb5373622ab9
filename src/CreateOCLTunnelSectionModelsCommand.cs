/*
 * Places tunnel overhead-line hardware for the active rail point in one install pass. For each
 * route that has mast and bracket records, every record's column, arm, additional-line brackets
 * and anchor are built as library cells. Each cell is created at the origin, given a local
 * rotation and height, and tagged with an OCLProjectInfosItemType. It is then moved onto the
 * route's center line at the record's station and lateral offset and added to the model. Tagged
 * elements with the same column code are deleted first, and missing library cells are reported in
 * a text file beside the design file.
 */
using Bentley.CifNET.GeometryModel;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Core.EBDEnum;
using milavan.BIMDesign.UI;
using KSJ.SDK.Command.KSJCommand;
using KSJ.SDK.CivilCorridor;
using KSJ.SDK.PlatformNET;
using KSJ.SDK.PlatformNET.Helper;
using KSJ.SDK.PlatformNET.ItemType;
using KSJ.SDK.Tools;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using milavan.BIMDesign.ItemType;
using Bentley.DgnPlatformNET;
using KSJ.SDK.MstnNet;
using milavan.BIMDesign.Model;

namespace milavan.BIMDesign.OCL
{
    class CreateOCLTunnelSectionModelsCommand : KSJGeometryCommand
    {
        #region Fileds
        private const string COMMAND_STRING = "EBDOCLCmd CreateOCLTunnelSectionModels";
        #endregion

        #region Constructor
        public CreateOCLTunnelSectionModelsCommand() : base("CreateOCLTunnelSectionModels") { }
        #endregion

        #region Properties
        protected override void OnBeforeRestartCommand()
        {
        }

        protected override string KeyIn { get { return COMMAND_STRING; } }
        public static string KeyInCommand { get { return COMMAND_STRING; } }


        protected override void OnExit()
        {
        }

        protected override void ProcessInstallParams(string unparsedParams)
        {
            if (String.IsNullOrEmpty(unparsedParams))
            {
                return;
            }
        }
        /// <summary>
        /// Returns the loaded route record for a code, or null when the route table does not
        /// contain it. GetModel fills the instance before it is returned.
        /// </summary>
        private milavan.BIMDesign.DB.route GetRoute(string route_code)
        {
            route route_db = new route();
            if (!route_db.Exists(route_code))
            {
                return null;
            }
            route_db.GetModel(route_code);
            return route_db;
        }
        #endregion

        #region Override Method
        protected override void MoveToNextState()
        {
        }

        /// <summary>
        /// All placement runs synchronously during install and the command then exits, so it has no
        /// interactive steps.
        /// </summary>
        protected override bool OnInstall()
        {
            SetPrerequisites(true);
            PersistForState();
            //退出
            Exit();
            return true;
        }
        #endregion
        #region Method
        /// <summary>
        /// Attaches the file to the active model according to the names of the active file's root
        /// models. A model named Default causes an attachment of the file's Default-3D model. A
        /// model named Default-3D attaches Default-3D when attach is 1, Default when attach is 2,
        /// and nothing otherwise. Returns false only when the file is missing; per-model errors are
        /// shown in a message box and true is still returned.
        /// </summary>
        public static bool CreateAttach(string attachFilePath, int attach, int NestDepth = 0)
        {
            if (!File.Exists(attachFilePath))
                return false;

            DgnAttachment attachment = null;
            var dgnModel = GeneralUtil.ComApp.ActiveDesignFile.Models;
            String path = Path.GetDirectoryName(attachFilePath);


            List<DgnModel> modelList = new List<DgnModel>();

            // Every root model of the active file is loaded first; ids whose model fails to load
            // are left out of the name checks below.
            foreach (var it in GeneralUtil.ActiveFile.GetModelIndexCollection())
            {
                StatusInt status;
                var loaded_model = GeneralUtil.ActiveFile.LoadRootModelById(out status, (ModelId)it.Id);
                if (loaded_model != null)
                    modelList.Add(loaded_model);
            }

            foreach (DgnModel mod in modelList)
            {
                try
                {
                    if (mod.ModelName == "Default")
                    {
                        DgnDocumentMoniker moniker = DgnDocumentMoniker.CreatePortableMoniker(null, attachFilePath, GeneralUtil.ActiveFile.GetFileName(), null, path, RelativePathPreference.Preferred);
                        // The attachment is created on the active model ref, not on mod, so mod's
                        // name only decides whether to attach and which model of the file to
                        // reference.
                        attachment = Session.Instance.GetActiveDgnModelRef().CreateDgnAttachment(moniker, "Default-3D");
                        if (attachment != null)
                        {
                            //新建附着锁定
                            attachment.SetLocateLock(true);
                            attachment.WriteToModel(true);
                        }
                    }
                    if (mod.ModelName == "Default-3D")
                    {
                        if (attach == 1)
                        {
                            DgnDocumentMoniker moniker = DgnDocumentMoniker.CreatePortableMoniker(null, attachFilePath, GeneralUtil.ActiveFile.GetFileName(), null, path, RelativePathPreference.Preferred);
                            attachment = Session.Instance.GetActiveDgnModelRef().CreateDgnAttachment(moniker, "Default-3D");
                            if (attachment != null)
                            {
                                //新建附着锁定
                                attachment.SetLocateLock(true);

                                //不知道为什么新建附着写会才能记住
                                attachment.WriteToModel(true);
                            }
                        }
                        else if (attach == 2)
                        {
                            DgnDocumentMoniker moniker = DgnDocumentMoniker.CreatePortableMoniker(null, attachFilePath, GeneralUtil.ActiveFile.GetFileName(), null, path, RelativePathPreference.Preferred);
                            attachment = Session.Instance.GetActiveDgnModelRef().CreateDgnAttachment(moniker, "Default");
                            if (attachment != null)
                            {
                                //新建附着锁定
                                attachment.SetLocateLock(true);

                                //不知道为什么新建附着写会才能记住
                                attachment.WriteToModel(true);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }

            return true;
        }
        /// <summary>
        /// 放置隧道腕臂图元构件
        /// </summary>
        private void PersistForState()
        {
            try
            {
                //获取所在股道的线
                NavRailPointObject rp = ProjectManager.Instance.ActiveRailPoint;
                // Without an active rail point, or an overhead-line navigation file carrying a
                // code, the command ends with no message.
                if (rp == null)
                {
                    return;
                }
                NavFileObject navFile = rp.GetNavFileObjectFromActiveDgnFile(CivilTypes.OverheadLine);


                if (navFile == null || string.IsNullOrEmpty(navFile.milavanCode))
                {
                    return;
                }

                // Wraps every OCLProjectInfosItemType instance already in the active model and
                // detaches each wrapper. The list is built once, before any placement, and serves
                // only to delete old elements by column code.
                var xItems = new List<OCLProjectInfosItemType>();
                var xInstances = KSJItemType.FindAllInstance<OCLProjectInfosItemType>(Session.Instance.GetActiveDgnModel());
                foreach (var item in xInstances)
                {
                    var catenarys = new OCLProjectInfosItemType(item);
                    catenarys.Detach();
                    xItems.Add(catenarys);
                }
                // Loads the tunnel mast and bracket records for the active rail point code. With
                // none, the command ends before any progress bar starts.
                var models = new TunnelMastAndBracketModel().GetTunnelMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode);
                if (models.Count == 0)
                {
                    return;
                }
                // Distinct route codes in first-seen order, so routes are processed in the order
                // their first record appears.
                var routes = new List<string>();
                foreach (var it in models)
                {
                    if (!routes.Contains(it.CorrespondingRoute))
                    {
                        routes.Add(it.CorrespondingRoute);
                    }
                }
                var exceptions = new List<string>();
                foreach (var routeCode in routes)
                {
                    //股道中心线
                    LinearEntity2dInPlan ce = null;
                    // The center line is the linear entity whose name equals the route code. If it
                    // is missing or not a LinearEntity2dInPlan, the method returns at once and
                    // later routes are not placed.
                    ce = LinearEntityTools.GetLinearEntityFromName(routeCode, Model) as LinearEntity2dInPlan;
                    if (ce == null)
                    {
                        return;
                    }
                    var infosAll = models.FindAll(a => a.CorrespondingRoute == routeCode);
                    if (infosAll.Count == 0)
                    {
                        continue;
                    }
                    //开启进度条（CreateMastAndBracket）
                    KSJProgressBar.StartProgressBar(string.Format("正在放置股道{0}的隧内接触网模型……", routeCode), 0, infosAll.Count);
                    for (var index = 0; index < infosAll.Count;
                    index++)
                    {
                        //先删除
                        foreach (var item in xItems)
                        {
                            if (item != null && item.ColumnCode == infosAll[index].ColumnCode)
                            {
                                item.ItemTypeElement.DeleteFromModel();
                            }
                        }

                        //删除结束
                        var now = infosAll[index].ColumnCode;
                        var tunnelMask = new MastAndBracketInfo();
                        tunnelMask.ColumnCode = now;
                        var exceptionMessage = string.Empty;
                        // Holds this record's built elements; they stay out of the model until
                        // moved onto the track below.
                        var tunnelMastLoadEles = new List<Element>();
                        var inof = infosAll[index];
                        if (!string.IsNullOrEmpty(inof.ColumnType))
                        {
                            // Each type value is a path below the template folder: its last
                            // segment is the cell name and its directory is the library to attach.
                            // For example, a type of X\Y gives library <template>\X and cell Y.
                            string path = EBDSystem.Instance.DgnlibTempaltePath + "\\" + inof.ColumnType;

                            var cellName = System.IO.Path.GetFileName(path);
                            path = System.IO.Path.GetDirectoryName(path);
                            KSJCell.AttachLibrary(path);
                            // Cells start at the origin with identity orientation and unit scale.
                            // The moves and rotations about DPoint3d.Zero therefore act in the
                            // part's local frame, with z as height above the track point.
                            var ele = KSJCell.CreateCellFromLib(cellName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, path);

                            if (ele != null)
                            {

                                MSUtil.Move(ele, new DPoint3d(0, 0, 9.8));
                                // Tags carry the column code, a classification, the cell name, an
                                // ID made of a type prefix plus the column code, and the station;
                                // the deletion step above matches on the column code.
                                var catener = new OCLProjectInfosItemType(ele) { ColumnCode = now, Classification = "吊柱", Name = cellName, ID = "DZ-" + now, Station = inof.Station };
                                catener.Attach();
                                tunnelMastLoadEles.Add(ele);
                            }
                            else
                            {
                                // A missing cell does not stop the record: the message is queued
                                // and the remaining parts are still built.
                                exceptionMessage = string.Format("{0}号支柱在族库{1}无钢柱model名称{2}", now, path, cellName);
                                exceptions.Add(exceptionMessage);
                            }
                        }
                        if (!string.IsNullOrEmpty(inof.CarpalArmType))
                        {
                            string path = EBDSystem.Instance.DgnlibTempaltePath + "\\" + inof.CarpalArmType;

                            var cellName = System.IO.Path.GetFileName(path);
                            path = System.IO.Path.GetDirectoryName(path);
                            KSJCell.AttachLibrary(path);
                            var ele = KSJCell.CreateCellFromLib(cellName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, path);

                            if (ele != null)
                            {
                                MSUtil.Move(ele, new DPoint3d(0, 0, inof.Distance));
                                var catener = new OCLProjectInfosItemType(ele) { ColumnCode = now, Classification = "腕臂", Name = cellName, ID = "WB-" + now, Station = inof.Station };
                                catener.Attach();
                                tunnelMastLoadEles.Add(ele);
                            }
                            else
                            {
                                exceptionMessage = string.Format("{0}号支柱在族库{1}无腕臂model名称{2}", now, path, cellName);
                                exceptions.Add(exceptionMessage);
                            }
                        }
                        if (!string.IsNullOrEmpty(inof.AdditionalLine1Type))
                        {
                            string path = EBDSystem.Instance.DgnlibTempaltePath + "\\" + inof.AdditionalLine1Type;

                            var cellName = System.IO.Path.GetFileName(path);
                            path = System.IO.Path.GetDirectoryName(path);
                            KSJCell.AttachLibrary(path);
                            var ele = KSJCell.CreateCellFromLib(cellName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, path);

                            if (ele != null)
                            {
                                // The Z axis is passed to every Rotate call, and the same
                                // value is used when aligning to the track below.
                                MSUtil.Rotate(ele, RotateType.Z, DPoint3d.Zero, -Math.PI / 2);
                                MSUtil.Move(ele, new DPoint3d(-0.92, 0, 9.75));
                                var catener = new OCLProjectInfosItemType(ele) { ColumnCode = now, Classification = "附加线肩架", Name = cellName, ID = "FJDX1-" + now, Station = inof.Station };
                                catener.Attach();
                                tunnelMastLoadEles.Add(ele);
                            }
                            else
                            {
                                exceptionMessage = string.Format("{0}号支柱在族库{1}无附加导线1model名称{2}", now, path, cellName);
                                exceptions.Add(exceptionMessage);
                            }
                        }
                        if (!string.IsNullOrEmpty(inof.AdditionalLine2Type))
                        {
                            string path = EBDSystem.Instance.DgnlibTempaltePath + "\\" + inof.AdditionalLine2Type;

                            var cellName = System.IO.Path.GetFileName(path);
                            path = System.IO.Path.GetDirectoryName(path);
                            KSJCell.AttachLibrary(path);
                            var ele = KSJCell.CreateCellFromLib(cellName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, path);

                            if (ele != null)
                            {
                                // The second bracket's pose depends on whether its cell name
                                // contains 吊柱. If it does, the bracket is turned 3π/2 and offset
                                // (−0.3, 0, 9.45); otherwise it is turned π/2 and raised to 9.8.
                                if (cellName.Contains("吊柱"))
                                {
                                    MSUtil.Rotate(ele, RotateType.Z, DPoint3d.Zero, 3 * Math.PI / 2);
                                    MSUtil.Move(ele, new DPoint3d(-0.3, 0, 9.45));
                                }
                                else
                                {
                                    MSUtil.Rotate(ele, RotateType.Z, DPoint3d.Zero, Math.PI / 2);
                                    MSUtil.Move(ele, new DPoint3d(0, 0, 9.8));
                                }
                                var catener = new OCLProjectInfosItemType(ele) { ColumnCode = now, Classification = "附加线肩架", Name = cellName, ID = "FJDX2-" + now, Station = inof.Station };
                                catener.Attach();
                                tunnelMastLoadEles.Add(ele);
                            }
                            else
                            {
                                exceptionMessage = string.Format("{0}号支柱在族库{1}无附加导线2model名称{2}", now, path, cellName);
                                exceptions.Add(exceptionMessage);
                            }
                        }
                        if (!string.IsNullOrEmpty(inof.AnchorType))
                        {
                            string path = EBDSystem.Instance.DgnlibTempaltePath + "\\" + inof.AnchorType;

                            var cellName = System.IO.Path.GetFileName(path);
                            path = System.IO.Path.GetDirectoryName(path);
                            KSJCell.AttachLibrary(path);
                            var ele = KSJCell.CreateCellFromLib(cellName, DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, path);

                            if (ele != null)
                            {
                                // The anchor's pose depends on the sign of Cx and on whether
                                // AnchorDirection equals 起锚. For Cx > 0, a non-起锚 anchor is first
                                // mirrored across the line through the origin and (0, −9, 0), then
                                // turned π/2. For Cx ≤ 0, a 起锚 anchor is turned π/2 and then
                                // mirrored across the line through the origin and (−9, 0, 0). A
                                // null AnchorDirection throws, ending the command through the
                                // catch below.
                                if(inof.Cx > 0)
                                {
                                    if(inof.AnchorDirection.Equals("起锚"))
                                    {
                                        MSUtil.Rotate(ele, RotateType.Z, DPoint3d.Zero, Math.PI / 2);
                                    }
                                    else
                                    {
                                        // PlanElementMirror returns the element used from here on,
                                        // so the result is assigned back to ele.
                                        ele = KSJElementHelper.PlanElementMirror(ele, new DPoint3d() { X = 0, Y = 0, Z = 0 },new DPoint3d() { X = 0, Y = -9, Z = 0 }, true);
                                        MSUtil.Rotate(ele, RotateType.Z, DPoint3d.Zero, Math.PI / 2);
                                    }
                                }
                                else
                                {
                                    if (inof.AnchorDirection.Equals("起锚"))
                                    {
                                        MSUtil.Rotate(ele, RotateType.Z, DPoint3d.Zero, Math.PI / 2);
                                        ele = KSJElementHelper.PlanElementMirror(ele, new DPoint3d() { X = 0, Y = 0, Z = 0 }, new DPoint3d() { X = -9, Y = 0, Z = 0 }, true);
                                    }
                                    else
                                    {
                                        MSUtil.Rotate(ele, RotateType.Z, DPoint3d.Zero, Math.PI / 2);
                                    }
                                }
                                // The anchor height comes from AnchorDistance and is applied after
                                // the plan mirror and rotation.
                                MSUtil.Move(ele, new DPoint3d(0, 0, inof.AnchorDistance));
                                var catener = new OCLProjectInfosItemType(ele) { ColumnCode = now, Classification = "悬挂下锚", Name = cellName, ID = "XM-" + now, Station = inof.Station };
                                catener.Attach();
                                tunnelMastLoadEles.Add(ele);
                            }
                            else
                            {
                                exceptionMessage = string.Format("{0}号支柱在族库{1}无补偿装置model名称{2}", now, path, cellName);
                                exceptions.Add(exceptionMessage);
                            }
                        }


                        // Records whose parts all failed or had no type add nothing to the model.
                        if (tunnelMastLoadEles.Count > 0)
                        {
                            // xDirection is −1 only for a negative Cx; a Cx of zero keeps +1,
                            // while the anchor logic above treats zero like a negative offset.
                            int xDirection = 1;

                            if (inof.Cx < 0)
                            {
                                xDirection = -1;
                            }

                            // Converts the station string to a distance along the center line. The
                            // tangent direction and 3D point are then read at that distance,
                            // offset laterally by Cx.
                            double mileage = StationEquationTools.GetDistanceFromStationString(ce, inof.Station);
                            tunnelMask.Distance = mileage;
                            double z = 0;
                            double angle = AlignmentUtil.GetLinearPointAtThreeDSpace(ce, mileage, inof.Cx, ref z).TangentDirection;
                            DPoint3d point = AlignmentUtil.GetPointAtThreeDSpace(ce, mileage, inof.Cx);

                            foreach (var it in tunnelMastLoadEles)
                            {
                                MSUtil.Move(it, point);
                                // Since each element was built at the origin, the move shifts it
                                // onto the track point. The rotation about that point then turns
                                // it by the tangent plus a quarter turn toward the record's side.
                                // For example, with a tangent of 0, Cx = 3 gives π/2 and Cx = −3
                                // gives −π/2.
                                MSUtil.Rotate(it, RotateType.Z, point, angle + xDirection * Math.PI * 0.5);
                                // Elements enter the model only here, after their item types were
                                // attached.
                                it.AddToModel();
                            }
                        }
                        // Advances per record, including records that produced no elements.
                        KSJProgressBar.UpdateProgressBar(index + 1, string.Empty);
                    }

                    KSJProgressBar.EndProgressBar();
                }

                KSJKeyIn.KeyIn("EBDCmd FitAllView");
                if (exceptions.Count > 0)
                {
                    var txtPath = GeneralUtil.ComApp.ActiveDesignFile.FullName;
                    // Errors go to a file with the design file's name and a .txt extension in its
                    // folder. The file is replaced on each run, written in the system default
                    // encoding, and then opened by the shell.
                    txtPath = Path.ChangeExtension(txtPath, "txt");
                    FileStream fs;
                    fs = new FileStream(txtPath, FileMode.Create);
                    StreamWriter sw = new StreamWriter(fs, Encoding.Default);
                    foreach (var it in exceptions)
                    {
                        sw.WriteLine(it);
                    }

                    sw.Flush();
                    sw.Close();
                    fs.Close();
                    System.Diagnostics.Process.Start(txtPath);
                }
            }
            catch (Exception err)
            {
                // Closes any open progress bar before reporting, since an exception can leave a
                // route's bar running.
                KSJProgressBar.EndProgressBar();
                MessageCenter.Instance.ShowErrorMessage("创建接触网模型失败", err.Message, true);
            }


        }

        #endregion



    }
}

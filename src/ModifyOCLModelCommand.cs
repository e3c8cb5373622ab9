/*
 * A MicroStation command that lets the user edit overhead contact line masts and brackets in a
 * dialog, then rebuilds the model geometry for every entry flagged as created. OnInstall runs all
 * the work at once through PersistForState and then exits the command. PersistForState runs four
 * stages in order: mast and bracket geometry per route, catenary cables per anchor section, and
 * then two kinds of additional lines. Each stage finds a route's plan alignment by the name that
 * GetRoute loads. Messages and error column codes go to a text log next to the design file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using KSJ.SDK.Command.KSJCommand;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.DgnPlatformNET.Elements;
using Bentley.CifNET.Model;
using Bentley.CifNET.GeometryModel;
using Bentley.GeometryNET;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Model;
using KSJ.SDK.PlatformNET.ItemType;
using milavan.BIMDesign.ItemType;
using System.IO;
using milavan.BIMDesign.Core;
using Bentley.MstnPlatformNET;
using KSJ.SDK.Tools;
using KSJ.SDK.MstnNet;
using KSJ.SDK.CivilCorridor;
using System.Diagnostics;
using System.Windows.Forms;
using milavan.BIMDesign.UI;

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// All work is done inside OnInstall, which ends the command itself, so MoveToNextState does
    /// nothing.
    /// </summary>
    class ModifyOCLModelCommand : KSJGeometryCommand
    {

        #region 声明

        /// <summary>
        /// Exposed both through the KeyIn override and through the static KeyInCommand, so other
        /// code can issue the key-in without an instance.
        /// </summary>
        private const string COMMAND_STRING = "EBDOCLCmd ModifyOCLModel";  //执行命令

        #endregion

        #region 初始化

        public ModifyOCLModelCommand()
            : base("ModifyOCLModel")
        {

        }

        protected override void OnBeforeRestartCommand()
        {

        }

        protected override string KeyIn
        {
            get { return COMMAND_STRING; }
        }

        public static string KeyInCommand
        {
            get { return COMMAND_STRING; }
        }

        protected override void OnExit()
        {
        }

        #endregion

        #region 获取传入参数

        /// <summary>
        /// Neither branch acts on the text, so the command behaves the same whether or not install
        /// parameters follow the key-in.
        /// </summary>
        protected override void ProcessInstallParams(string unparsedParams)
        {
            if (string.IsNullOrEmpty(unparsedParams))
            {
                //实例化构造器传入对象为空
            }
            else
            {
                //传入要素类型
            }
        }
        #endregion

        #region 根据股道编码，获取股道
        /// <summary>
        /// 根据股道编码，获取股道
        /// </summary>
        /// <returns></returns>
        private route GetRoute(string route_code)
        {
            // Returns null when the database has no route with this code, and every caller then
            // skips that route. Otherwise GetModel loads the record into this same instance, and
            // callers use its route_name to find the alignment.
            route r = new route();
            if (r.Exists(route_code) == false)
            {
                return null;
            }
            r.GetModel(route_code);
            return r;
        }
        #endregion

        #region 重写状态变化
        protected override void MoveToNextState()
        {

        }
        
        /// <summary>
        /// Runs the whole task synchronously and then exits. It returns true even when
        /// PersistForState stopped early or caught an exception.
        /// </summary>
        protected override bool OnInstall()
        {
            this.SetPrerequisites(true);

            //执行主要任务
            this.PersistForState();

            this.Exit();

            return true;
        }
        #endregion

        #region 获取当前模型下所有单元

        /// <summary>
        /// Keeps only graphic elements whose type is CellHeader and that also cast to
        /// CellHeaderElement. It returns an empty list when the active model has none.
        /// </summary>
        public List<CellHeaderElement> GetCells()
        {
            List<CellHeaderElement> cells = new List<CellHeaderElement>();
            List<Element> elements = Session.Instance.GetActiveDgnModel().GetGraphicElements().ToList<Element>();
            if (elements == null)
            {
                return cells;
            }
            for (int i = 0; i < elements.Count; i++)
            {
                Element e = elements[i];
                if (e.ElementType == MSElementType.CellHeader)
                {
                    CellHeaderElement c = e as CellHeaderElement;
                    if (c != null)
                    {
                        cells.Add(c);
                    }
                }
            }
            return cells;
        }

        #endregion

        #region 修改数据库，动态链接

        private void PersistForState()
        {
            try
            {
                //当前工点
                NavRailPointObject nRP = ProjectManager.Instance.ActiveRailPoint;
                // Without an active rail point there is no project context, so it returns before
                // any dialog is shown.
                if (nRP == null)
                {
                    return;
                }
                //当前模型
                NavFileObject nCM = nRP.GetNavFileObjectFromActiveDgnFile(Core.EBDEnum.CivilTypes.OverheadLine);
                // The active DGN file must be registered as an overhead-line file with a non-empty
                // code. Otherwise nothing is changed.
                if (nCM == null || string.IsNullOrEmpty(nCM.milavanCode))
                {
                    return;
                }

                //启动修改接触网模型
                ModifyOCLModelForm frm = new ModifyOCLModelForm();
                // Only an OK result goes on. Cancelling leaves the model and the database
                // untouched.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    List<MastAndBracketModel> models = frm.m_OCLModels;
                    // Only entries flagged Created are rebuilt. If there are none, the method
                    // returns before any element is deleted.
                    List<MastAndBracketModel> model_collects = models.FindAll(x => x.Created);
                    if (model_collects.Count == 0)
                    {
                        return;
                    }

                    #region 获取项目信息
                    // A snapshot of the project-info item types in the active model, used below to
                    // find the existing elements of each column by ColumnCode.
                    List<OCLProjectInfosItemType> itemtypes = new List<OCLProjectInfosItemType>();
                    foreach (IDgnECInstance each in KSJItemType.FindAllInstance<OCLProjectInfosItemType>(Session.Instance.GetActiveDgnModel()))
                    {
                        OCLProjectInfosItemType itemtype = new OCLProjectInfosItemType(each);
                        itemtype.Detach();
                        itemtypes.Add(itemtype);
                    }
                    #endregion

                    #region 生成接触网支柱与支柱管帽
                    List<Element> delete_itemtypes = new List<Element>();
                    // Holds distinct route codes in first-seen order, so each route is handled
                    // once in every later stage.
                    List<string> routeCodes = new List<string>();
                    foreach (MastAndBracketModel model in model_collects)
                    {
                        if (!routeCodes.Contains(model.RouteCode))
                        {
                            routeCodes.Add(model.RouteCode);
                        }
                    }
                    List<string> messages = new List<string>();
                    foreach (string routeCode in routeCodes)
                    {
                        // A route that is missing from the database, or that has no plan alignment
                        // of that name in base.Model, is skipped silently along with all of its
                        // entries.
                        route r = GetRoute(routeCode);
                        if (r != null)
                        {
                            LinearEntity2dInPlan line = null;
                            line = LinearEntityTools.GetLinearEntityFromName(r.route_name, base.Model) as LinearEntity2dInPlan;
                            if (line != null)
                            {
                                
                                List<MastAndBracketModel> lines = model_collects.FindAll(a => a.RouteCode == routeCode);
                                if (lines.Count != 0)
                                {
                                    // The bar runs from 0 to the entry count and advances to i + 1
                                    // after each entry, whether or not geometry was produced.
                                    KSJProgressBar.StartProgressBar(string.Format("正在刷新股道{0}的隧外接触网模型……", r.route_name), 0, lines.Count);
                                    for (int i = 0; i < lines.Count; i++)
                                    {
                                        // Existing elements for this column are deleted before new
                                        // geometry is made, so rerunning the command replaces a
                                        // mast instead of duplicating it.
                                        foreach (OCLProjectInfosItemType type in itemtypes)
                                        {
                                            if (type != null && type.ColumnCode == lines[i].ColumnCode)
                                            {
                                                type.ItemTypeElement.DeleteFromModel();
                                            }
                                        }
                                        // messages is passed by ref and fills up across all routes.
                                        // It becomes the log written below.
                                        List<Element> results = PublicFunMethods.CreateOCLModel(lines[i], ref messages, false);
                                        // When CreateOCLModel returns nothing, the old elements
                                        // stay deleted and is_modified is not reset, so the entry
                                        // remains marked as modified.
                                        if (results.Count > 0)
                                        {
                                            // A negative lateral offset gives -1, and zero or a
                                            // positive offset gives +1. This picks which side the
                                            // quarter-turn rotation below faces.
                                            int xDirection = 1;
                                            if (lines[i].Cx < 0)
                                            {
                                                xDirection = -1;
                                            }
                                            // Converts the station string into a distance along
                                            // the alignment, which the point queries below need.
                                            double station = StationEquationTools.GetDistanceFromStationString(line, lines[i].Station);
                                            double z = 0;
                                            // z is required by the call but is not used. Only
                                            // the tangent direction of the offset point is kept.
                                            double angle = AlignmentUtil.GetLinearPointAtThreeDSpace(line, station, lines[i].Cx, ref z).TangentDirection;
                                            // The alignment point at that distance, shifted
                                            // sideways by Cx. It is both the move target and the
                                            // rotation centre.
                                            DPoint3d pt_first = AlignmentUtil.GetPointAtThreeDSpace(line, station, lines[i].Cx);

                                            foreach (Element e in results)
                                            {
                                                // The move target is the offset point with Z lowered
                                                // by 0.3.
                                                e.Move(new DPoint3d(pt_first.X, pt_first.Y, pt_first.Z - 0.3));
                                                // Rotates about Z by the tangent plus or minus
                                                // a quarter turn. Example: tangent 0 and Cx = -3
                                                // give -π/2, while Cx = 3 gives π/2.
                                                e.Rotate(RotateType.Z, pt_first, angle + xDirection * Math.PI / 2);
                                                // Added only after it has been moved and rotated, so
                                                // the model receives the final placement.
                                                e.AddToModel();
                                            }
                                            // The modified flag is cleared in the database only
                                            // after new geometry was added for this entry.
                                            lines[i].OCL_Mast_Bracket.is_modified = 0;
                                            lines[i].OCL_Mast_Bracket.Update();
                                        }
                                        KSJProgressBar.UpdateProgressBar(i + 1, "");
                                    }
                                    KSJProgressBar.EndProgressBar();
                                    // Fits the view once per route, after all of that route's
                                    // masts have been placed.
                                    KSJKeyIn.KeyIn("EBDCmd FitAllView");
                                }
                            }
                        }
                    }
                    if (messages.Count > 0)
                    {
                        // The log takes the active design file's full path with the extension
                        // changed to .txt. FileMode.Create overwrites any earlier log, and
                        // Process.Start opens it with the system's handler for .txt files.
                        string strPath = GeneralUtil.ComApp.ActiveDesignFile.FullName;
                        strPath = Path.ChangeExtension(strPath, "txt");
                        FileStream fs = new FileStream(strPath, FileMode.Create);
                        StreamWriter m_streamWriter = new StreamWriter(fs, Encoding.Default);
                        //开始写入
                        foreach (string message in messages)
                        {
                            m_streamWriter.WriteLine(message);
                        }
                        //清空缓冲区
                        m_streamWriter.Flush();
                        //关闭流
                        m_streamWriter.Close();
                        fs.Close();
                        //启动记录日志
                        Process.Start(strPath);

                    }
                    #endregion

                    #region 生成接触网附加线
                    //刷新接触网承力索和接触线
                    OCLCatenaryModel CatenaryModel = new OCLCatenaryModel();
                    // Loads every catenary record for the active rail point. It is narrowed below
                    // to the anchor sections that were touched.
                    List<OCLCatenaryModel> CatenaryModels = CatenaryModel.GetOCLCatenaryModel(ProjectManager.Instance.ActiveRailPointCode);
                    List<IDgnECInstance> itemtypes2 = KSJItemType.FindAllInstance<OCLProjectInfosItemType>(Session.Instance.GetActiveDgnModel());
                    // The snapshot is rebuilt because the mast stage deleted elements and added
                    // new ones. The cable and additional-line stages look up columns in this fresh
                    // list.
                    itemtypes.Clear();
                    foreach (IDgnECInstance each in itemtypes2)
                    {
                        OCLProjectInfosItemType itemtype = new OCLProjectInfosItemType(each);
                        itemtype.Detach();
                        itemtypes.Add(itemtype);
                    }
                    List<string> anchorsection_names = new List<string>();//锚段编号
                    List<OCLCatenaryModel> tempmodels = new List<OCLCatenaryModel>();
                    // Collects each anchor section that contains a rebuilt column. Every record in
                    // those sections is then included, so a whole section is redrawn. Example: A1
                    // and A2 are in section S and only A1 was rebuilt, yet both records go into
                    // tempmodels.
                    foreach (MastAndBracketModel model in model_collects)
                    {
                        OCLCatenaryModel tempmodel = CatenaryModels.Find(x => x.ColumnCode == model.ColumnCode);
                        if (tempmodel != null && !anchorsection_names.Contains(tempmodel.AnchorSectionCode))
                        {
                            anchorsection_names.Add(tempmodel.AnchorSectionCode);
                        }
                    }
                    foreach (string aName in anchorsection_names)
                    {
                        tempmodels.AddRange(CatenaryModels.FindAll(x => x.AnchorSectionCode == aName));
                    }
                    List<string> errorColumnCode1=new List<string>();
                    foreach (string routeCode in routeCodes)
                    {
                        route r = GetRoute(routeCode);
                        if (r != null)
                        {
                            LinearEntity2dInPlan line = null;
                            line = LinearEntityTools.GetLinearEntityFromName(r.route_name, base.Model) as LinearEntity2dInPlan;
                            if (line != null)
                            {
                                List<OCLCatenaryModel> lines1 = tempmodels.FindAll(x => x.RouteCode == routeCode);
                                foreach (string anchorsection_name in anchorsection_names)
                                {
                                    List<OCLCatenaryModel> dmodels = lines1.FindAll(x => x.AnchorSectionCode == anchorsection_name);
                                    if (dmodels.Count > 0)
                                    {
                                        // Item types whose ColumnCode equals the anchor section
                                        // name are only queued here. They are deleted at the end,
                                        // after the cables and both kinds of additional lines are
                                        // built.
                                        foreach (OCLProjectInfosItemType type in itemtypes)
                                        {
                                            if (type != null && type.ColumnCode == anchorsection_name)
                                            {
                                                delete_itemtypes.Add(type.ItemTypeElement);
                                            }
                                        }
                                    }
                                    List<MastAndBracketInfo> infos = new List<MastAndBracketInfo>();
                                    int pbcount = 0;
                                    // Started for every anchor section, even one with no records
                                    // on this route, in which case the range is 0 to 0.
                                    KSJProgressBar.StartProgressBar(string.Format("正在刷新股道{0}-{1}接触线，承力索和吊弦……", line.Name, anchorsection_name), 0, dmodels.Count);
                                    foreach (OCLCatenaryModel model in dmodels)
                                    {
                                        List<Element> columnElements = new List<Element>();
                                        foreach (OCLProjectInfosItemType type in itemtypes)
                                        {
                                            if (type != null && type.ColumnCode == model.ColumnCode)
                                            {
                                                columnElements.Add(type.ItemTypeElement);
                                            }
                                        }
                                        pbcount++;
                                        // errorColumnCode1 collects entries across all routes and
                                        // sections. An info is kept only when its ColumnCode
                                        // matches the record, so a mismatch leaves that column out
                                        // of the cable.
                                        MastAndBracketInfo info = PublicFunMethods.GetMBInfos(columnElements, model, ref errorColumnCode1, false);
                                        if (info.ColumnCode == model.ColumnCode)
                                        {
                                            PublicFunMethods.SetDistance(info, line);
                                            infos.Add(info);
                                        }
                                        KSJProgressBar.UpdateProgressBar(pbcount, model.ColumnCode);
                                    }
                                    if (infos.Count > 0)
                                    {
                                        // Cable geometry for the section is built only when at
                                        // least one column produced a usable info.
                                        PublicFunMethods.CreateCable(base.ActiveObjectSpace, base.Model, infos, line, anchorsection_name, false);
                                    }
                                    KSJProgressBar.EndProgressBar();
                                 }

                            }
                        }
                    }

                    // Same anchor-section widening as for the catenary, applied to the first kind
                    // of additional line.
                    List<OCLAdditionalLineModelOne> models1 = new OCLAdditionalLineModelOne().GetOCLAdditionalLineModelOne(ProjectManager.Instance.ActiveRailPointCode);
                    anchorsection_names = new List<string>();//锚段编号
                    List<OCLAdditionalLineModelOne> tempmodels1 = new List<OCLAdditionalLineModelOne>();
                    foreach (MastAndBracketModel model in model_collects)
                    {
                        OCLAdditionalLineModelOne tempmodel = models1.Find(x => x.ColumnCode == model.ColumnCode);
                        if (tempmodel != null && !anchorsection_names.Contains(tempmodel.AnchorSectionCode))
                        {
                            anchorsection_names.Add(tempmodel.AnchorSectionCode);
                        }
                    }
                    foreach (string aName in anchorsection_names)
                    {
                        tempmodels1.AddRange(models1.FindAll(x => x.AnchorSectionCode == aName));
                    }
                    // The whole stage is skipped when no touched anchor section has records of
                    // this kind.
                    if (tempmodels1.Count>0)
                    {
                        foreach (string routeCode in routeCodes)
                        {
                            route r = GetRoute(routeCode);
                            if (r != null)
                            {
                                LinearEntity2dInPlan line = null;
                                line = LinearEntityTools.GetLinearEntityFromName(r.route_name, base.Model) as LinearEntity2dInPlan;
                                if (line != null)
                                {
                                    List<OCLAdditionalLineModelOne> lines1 = tempmodels1.FindAll(x => x.RouteCode == routeCode);
                                    foreach (string anchorsection_name in anchorsection_names)
                                    {
                                        List<OCLAdditionalLineModelOne> dmodels = lines1.FindAll(x => x.AnchorSectionCode == anchorsection_name);
                                        // Called for every anchor section, even when dmodels is
                                        // empty for this route.
                                        PublicFunMethods.CreateAdditionalLineOne(base.ActiveObjectSpace, base.Model, line, itemtypes, dmodels, anchorsection_name, false);
                                    }
                                }
                            }
                        }
                    }
                    

                    // Same widening for the second kind of additional line. The stage again uses
                    // the item-type snapshot taken after the mast stage.
                    List<OCLAdditionalLineModelTwo> models2 = new OCLAdditionalLineModelTwo().GetOCLAdditionalLineModelTwo(ProjectManager.Instance.ActiveRailPointCode);
                    anchorsection_names = new List<string>();//锚段编号
                    List<OCLAdditionalLineModelTwo> tempmodels2 = new List<OCLAdditionalLineModelTwo>();
                    foreach (MastAndBracketModel model in model_collects)
                    {
                        OCLAdditionalLineModelTwo tempmodel = models2.Find(x => x.ColumnCode == model.ColumnCode);
                        if (tempmodel != null && !anchorsection_names.Contains(tempmodel.AnchorSectionCode))
                        {
                            anchorsection_names.Add(tempmodel.AnchorSectionCode);
                        }
                    }
                    foreach (string aName in anchorsection_names)
                    {
                        tempmodels2.AddRange(models2.FindAll(x => x.AnchorSectionCode == aName));
                    }
                    if (tempmodels2.Count > 0)
                    {
                        foreach (string routeCode in routeCodes)
                        {
                            List<OCLAdditionalLineModelTwo> lines1 = tempmodels2.FindAll(x => x.RouteCode == routeCode);
                            route r = GetRoute(routeCode);
                            if (r != null)
                            {
                                LinearEntity2dInPlan line = null;
                                line = LinearEntityTools.GetLinearEntityFromName(r.route_name, base.Model) as LinearEntity2dInPlan;
                                if (line != null)
                                {
                                    foreach (string anchorsection_name in anchorsection_names)
                                    {
                                        List<OCLAdditionalLineModelTwo> dmodels = lines1.FindAll(x => x.AnchorSectionCode == anchorsection_name);
                                        PublicFunMethods.CreateAdditionalLineTwo(base.ActiveObjectSpace, base.Model, line, itemtypes, dmodels, anchorsection_name, false);
                                    }
                                }
                            }
                        }
                    }

                    //删除不用的项目类型数据
                    foreach (Element element_item in delete_itemtypes)
                    {
                        // Done last so that the earlier stages could still read these elements
                        // while building.
                        element_item.DeleteFromModel();
                    }

                    if (errorColumnCode1.Count > 0)
                    {
                        // The column codes collected by GetMBInfos are written one per line and
                        // then opened in the same way as the message log.
                        string strPath1 = GeneralUtil.ComApp.ActiveDesignFile.FullName;
                        strPath1 = System.IO.Path.ChangeExtension(strPath1, "txt");
                        // This is the same .txt path as the message log, so when this run wrote that
                        // log the error column codes are appended after it.
                        FileStream fs1 = new FileStream(strPath1, messages.Count > 0 ? FileMode.Append : FileMode.Create);
                        StreamWriter m_streamWriter1 = new StreamWriter(fs1, Encoding.Default);
                        //开始写入
                        foreach (string errorColumnCode in errorColumnCode1)
                        {
                            m_streamWriter1.WriteLine(errorColumnCode);
                        }
                        //清空缓冲区
                        m_streamWriter1.Flush();
                        //关闭流
                        m_streamWriter1.Close();
                        fs1.Close();
                        //启动记录日志
                        Process.Start(strPath1);

                    }

                    #endregion
                }
            }
            catch (Exception err)
            {
                // Closes any progress bar left open by the failing stage and shows the full
                // exception text. Changes made before the exception stay in the model and the
                // database.
                KSJProgressBar.EndProgressBar();
                MessageBox.Show(err.ToString());
            }
        }

        #endregion
    }
}

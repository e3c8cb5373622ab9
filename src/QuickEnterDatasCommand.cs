/*
 * Builds mast bracket and catenary records for the active rail point from the anchor sections a
 * dialog returns, placing masts at computed distances along each route's plan alignment. Before
 * any mast is placed, Excel templates are read: a general sheet supplies the cx offsets, and joint
 * tables and middle-mast tables are cached by drawing number. The sections of one route are
 * chained, so each starts where the previous one ended and inherits the previous end joint's reach
 * and end tip. For each mast, InTunnel chooses between tunnel and outside parts, and
 * GetRoutePosition chooses the arm column for curves. Records are written only after every route
 * has been processed, and then two section-model key-ins run.
 */
using milavan.BIMDesign.Core;
using milavan.BIMDesign.Core.EBDEnum;
using milavan.BIMDesign.DB;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using KSJ.SDK.Command.KSJCommand;
using KSJ.SDK.MstnNet;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using Bentley.CifNET.GeometryModel;
using KSJ.SDK.CivilCorridor;
using System.Data;
using KSJ.SDK.Tools.OpenXML;

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// Runs as a one-shot key-in command. OnInstall does all the work inside PersistForState and
    /// then exits, so the state hooks below carry no logic. Every list, table and counter is a
    /// local of PersistForState, so each run starts fresh and rereads the templates, tunnels,
    /// routes and route blocks.
    /// </summary>
    class QuickEnterDatasCommand : KSJGeometryCommand
    {

        /// <summary>
        /// The KeyIn override and the static KeyInCommand both return this string. Changing it here
        /// changes both the instance's registration and any caller that issues the command through
        /// the static property.
        /// </summary>
        private const string COMMAND_STRING = "EBDOCLCmd QuickEnterDatas";
        /// <summary>
        /// Only the command name goes to the base class. The instance keeps no fields of its own,
        /// so construction has nothing else to set up.
        /// </summary>
        public QuickEnterDatasCommand()
           : base("QuickEnterDatas")
        {
        }

        /// <summary>
        /// Nothing needs resetting before a restart, because no state outlives a single
        /// PersistForState call.
        /// </summary>
        protected override void OnBeforeRestartCommand()
        {

        }
        protected override string KeyIn
        {
            get { return COMMAND_STRING; }
        }
        /// <summary>
        /// A static accessor, so other code can read the key-in text without creating a command
        /// instance.
        /// </summary>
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
            if (String.IsNullOrEmpty(unparsedParams))
                return;
        }
        /// <summary>
        /// Looks up a route by code. When Exists reports no match it returns null. Otherwise the
        /// same instance that ran the check is filled by GetModel and returned, so callers must
        /// test for null before reading it.
        /// </summary>
        private route GetRoute(string route_code)
        {
            route route = new route();
            if (!route.Exists(route_code))
            {
                return null;
            }

            route.GetModel(route_code);

            return route;
        }


        /// <summary>
        /// There are no further states. The command never waits for input, because OnInstall runs
        /// the whole job and exits before any state change could happen.
        /// </summary>
        protected override void MoveToNextState()
        {
            return;
        }

        /// <summary>
        /// The order matters: prerequisites are set, then PersistForState runs the dialog,
        /// generation and database writes synchronously, and only then does Exit end the command.
        /// True is returned even when PersistForState failed, because that method catches and
        /// reports its own exceptions.
        /// </summary>
        protected override bool OnInstall()
        {
            this.SetPrerequisites(true);
            this.PersistForState();
            this.Exit();
            return true;
        }

        /// <summary>
        /// Does the whole job in one pass. It checks the active rail point and design file, shows
        /// the dialog, caches every template table, builds the three record lists route by route,
        /// writes them, and then issues two key-ins. Generation finishes for all routes before the
        /// first write. So an exception during generation, which is caught below and shown in a
        /// message box, means none of this run's records are written.
        /// </summary>
        void PersistForState()
        {
            try
            {
                // Without an active rail point the method returns before the dialog. This return
                // and the others above the dialog result also skip the two key-ins at the end,
                // which a cancelled dialog does not.
                NavRailPointObject activeRailPointObject = milavan.BIMDesign.UI.ProjectManager.Instance.ActiveRailPoint;
                if (activeRailPointObject == null)
                    return;
                // The active design file has to resolve to an overhead-line navigation object with
                // a non-empty code. If it does not, the command ends silently without any message.
                NavFileObject activeHorFileObject = activeRailPointObject.GetNavFileObjectFromActiveDgnFile(CivilTypes.OverheadLine);
                if (activeHorFileObject == null || string.IsNullOrEmpty(activeHorFileObject.milavanCode))
                    return;


                // The dialog is tied to the active rail point code. Its mModels list is read only
                // when the dialog closes with OK, and every record built below comes from those
                // models.
                OCLQuickPlaceForm form = new OCLQuickPlaceForm(ProjectManager.Instance.ActiveRailPointCode);


                // Any result other than OK skips generation and writing. It does not skip the two
                // key-ins after this block, which still run with whatever is already stored.
                if (form.ShowDialog() == DialogResult.OK)
                {
                    List<OCLQuickPlaceModel> models = form.mModels;

                    // Collects distinct route names in first-seen order. For models on routes A,
                    // B, A the list is [A, B]. Both A models are later gathered by FindAll and
                    // processed together, in their dialog order.
                    List<string> routs = new List<string>();

                    foreach (OCLQuickPlaceModel item in models)
                    {
                        if (!routs.Contains(item.CorrespondingRoute))
                        {
                            routs.Add(item.CorrespondingRoute);
                        }
                    }
                    // routs is empty only when the dialog returned no models. In that case the run
                    // ends here, with no writes and no closing key-ins.
                    if (routs.Count == 0)
                    {
                        return;
                    }
                    List<TunnelModel> tunnelModels = new List<TunnelModel>();
                    List<RouteModel> routeModels = new List<RouteModel>();

                    // Tunnels and routes of the active rail point are loaded once here. They are
                    // reused for every route, every route-name lookup and every InTunnel call
                    // during generation.
                    foreach (var item in new TunnelModel().GetModelBases(ProjectManager.Instance.ActiveRailPointCode))
                    {
                        tunnelModels.Add(item as TunnelModel);
                    }
                    foreach (var item in new RouteModel().GetModelBases(ProjectManager.Instance.ActiveRailPointCode))
                    {
                        routeModels.Add(item as RouteModel);
                    }

                    // The general configuration workbook sits under the template root. Its Sheet1
                    // header names are read first and passed back to LoadExcel, so every column of
                    // the sheet is loaded into tongDt.
                    string excelPath = EBDSystem.Instance.DgnlibTempaltePath + @"\腕臂安装图\通用配置表.xlsx";

                    List<string> columnsTong = KSJ.SDK.Tools.OpenXML.OpenExcelTools.GetExcelColumns(excelPath, "Sheet1");
                    DataTable tongDt = KSJ.SDK.Tools.OpenXML.OpenExcelTools.LoadExcel(excelPath, "Sheet1", columnsTong.ToArray());

                    Double OclDistance = 0;
                    Double HoleOclDistance = 0;
                    Double oclDtLower = 0;
                    Double biaozhunkuaju = 0;
                    Double minkuaju = 0;
                    Double maxkuaju = 0;
                    Int32 diaoxian = 0;
                    Double kuashe = 0;
                    // Each row overwrites all eight values, so with several rows the last row
                    // wins. A cell that fails to parse sets its value to 0, because TryParse
                    // writes the default on failure, and with a null table every value stays 0.
                    // OclDistance becomes cx for outside brackets and HoleOclDistance for tunnel
                    // brackets, so a zero there gives those brackets cx 0.
                    if (tongDt != null)
                    {
                        foreach (DataRow dr in tongDt.Rows)
                        {
                            Double.TryParse(dr["隧道外限界(m)"].ToString(), out OclDistance);
                            Double.TryParse(dr["隧道内限界(m)"].ToString(), out HoleOclDistance);
                            Double.TryParse(dr["隧道内下锚限界(m)"].ToString(), out oclDtLower);
                            Double.TryParse(dr["标准跨距"].ToString(), out biaozhunkuaju);
                            Double.TryParse(dr["最小跨距"].ToString(), out minkuaju);
                            Double.TryParse(dr["最大跨距"].ToString(), out maxkuaju);
                            Int32.TryParse(dr["吊弦数量"].ToString(), out diaoxian);
                            Double.TryParse(dr["钢柱基础高程"].ToString(), out kuashe);
                        }
                    }


                    // By their use below, the first folder holds the joint tables read for start
                    // and end drawings. The second holds the middle-mast tables read for
                    // MidtAnchorDrawNo and MidAnchorDrawnoTunnel. Each table is a workbook named
                    // after its drawing number and read from Sheet1.
                    String templateDrawnoPath = EBDSystem.Instance.DgnlibTempaltePath + @"\腕臂安装图\锚段关节";
                    String templateColumnPath = EBDSystem.Instance.DgnlibTempaltePath + @"\腕臂安装图\中间柱";
                    String templateColumnDuanxiangPath = EBDSystem.Instance.DgnlibTempaltePath + @"\腕臂安装图\分相锚段";

                    KSJProgressBar.StartProgressBar("正在创建……", 0, routs.Count);
                    // Every DataTable the generation loop reads comes from this cache, keyed by
                    // drawing number alone. Because the key ignores the folder, a number first
                    // loaded from the joint folder is not loaded again from the middle-mast
                    // folder, and the reverse. A number shared by both folders therefore resolves
                    // to whichever table was cached first.
                    Dictionary<string, DataTable> columnDt = new Dictionary<string, DataTable>();

                    // Loading pass over the same routes and models the generation pass uses. The
                    // counter i restarts for each route, so each route's first model also loads
                    // both start-joint drawings. Every model loads its two end-joint and two
                    // middle-mast drawings when their keys are not cached yet.
                    foreach (string routName in routs)
                    {
                        int i = 0;
                        // Models are matched by CorrespondingRoute exactly as in the generation
                        // pass, so the tables loaded here cover every model that will be placed.
                        foreach (OCLQuickPlaceModel model in models.FindAll(x => x.CorrespondingRoute == routName))
                        {
                            i++;

                            // drawNo serves as the cache key for each load below and is reassigned
                            // before each load, so it ends up holding the last drawing tried.
                            string drawNo = model.StartAnchorDrawNo;


                            List<string> columns = new List<string>();
                            DataTable dt = new DataTable();

                            // Only the first model of a route reads start drawings during
                            // generation, since later models continue from the previous end joint.
                            // So only that model loads them here.
                            if (i == 1)
                            {
                                // This read happens even when drawNo is already cached. The
                                // Contains check afterwards stops Dictionary.Add from throwing on
                                // a duplicate key. A null table is not cached.
                                columns = KSJ.SDK.Tools.OpenXML.OpenExcelTools.GetExcelColumns(templateDrawnoPath + "\\" + drawNo + ".xlsx", "Sheet1");
                                dt = KSJ.SDK.Tools.OpenXML.OpenExcelTools.LoadExcel(templateDrawnoPath + "\\" + drawNo + ".xlsx", "Sheet1", columns.ToArray());
                                if (dt != null && !columnDt.Keys.Contains(drawNo))
                                {
                                    columnDt.Add(drawNo, dt);
                                }

                                // The tunnel start drawing also comes from the joint folder and is
                                // loaded only if not cached yet. If the workbook yields null, the
                                // key stays absent and a model that needs it is skipped during
                                // generation.
                                if (!columnDt.Keys.Contains(model.StartAnchorDrawnoTunnel))
                                {
                                    drawNo = model.StartAnchorDrawnoTunnel;
                                    columns = KSJ.SDK.Tools.OpenXML.OpenExcelTools.GetExcelColumns(templateDrawnoPath + "\\" + drawNo + ".xlsx", "Sheet1");
                                    dt = KSJ.SDK.Tools.OpenXML.OpenExcelTools.LoadExcel(templateDrawnoPath + "\\" + drawNo + ".xlsx", "Sheet1", columns.ToArray());
                                    if (dt != null)
                                    {
                                        columnDt.Add(drawNo, dt);
                                    }

                                }
                            }


                            // Both end drawings, outside and tunnel, are read from the joint
                            // folder, and the two middle drawings below come from the middle-mast
                            // folder. The key check comes first, so a drawing number repeated
                            // across models costs one read.
                            if (!columnDt.Keys.Contains(model.EndAnchorDrawNo))
                            {
                                drawNo = model.EndAnchorDrawNo;
                                columns = KSJ.SDK.Tools.OpenXML.OpenExcelTools.GetExcelColumns(templateDrawnoPath + "\\" + drawNo + ".xlsx", "Sheet1");
                                dt = KSJ.SDK.Tools.OpenXML.OpenExcelTools.LoadExcel(templateDrawnoPath + "\\" + drawNo + ".xlsx", "Sheet1", columns.ToArray());
                                if (dt != null)
                                {
                                    columnDt.Add(drawNo, dt);
                                }

                            }
                            if (!columnDt.Keys.Contains(model.MidtAnchorDrawNo))
                            {
                                drawNo = model.MidtAnchorDrawNo;


                                // Middle-mast tables are indexed by row later. Row 1 is used when
                                // the relevant tip cell is "2" and row 0 otherwise, so a table
                                // needs a second row for that case.
                                columns = KSJ.SDK.Tools.OpenXML.OpenExcelTools.GetExcelColumns(templateColumnPath + "\\" + drawNo + ".xlsx", "Sheet1");
                                dt = KSJ.SDK.Tools.OpenXML.OpenExcelTools.LoadExcel(templateColumnPath + "\\" + drawNo + ".xlsx", "Sheet1", columns.ToArray());
                                if (dt != null)
                                {
                                    columnDt.Add(drawNo, dt);
                                }

                            }
                            // The tunnel middle-mast drawing is cached the same way. Generation
                            // reads it for tunnel masts at joint ends and for tunnel intermediate
                            // masts of later sections.
                            if (!columnDt.Keys.Contains(model.MidAnchorDrawnoTunnel))
                            {
                                drawNo = model.MidAnchorDrawnoTunnel;

                                columns = KSJ.SDK.Tools.OpenXML.OpenExcelTools.GetExcelColumns(templateColumnPath + "\\" + drawNo + ".xlsx", "Sheet1");
                                dt = KSJ.SDK.Tools.OpenXML.OpenExcelTools.LoadExcel(templateColumnPath + "\\" + drawNo + ".xlsx", "Sheet1", columns.ToArray());
                                if (dt != null)
                                {
                                    columnDt.Add(drawNo, dt);
                                }
                            }
                            // The tunnel end drawing is used whenever a section's end distance
                            // lies inside a tunnel, for any model in the route.
                            if (!columnDt.Keys.Contains(model.EndAnchorDrawnoTunnel))
                            {
                                drawNo = model.EndAnchorDrawnoTunnel;

                                columns = KSJ.SDK.Tools.OpenXML.OpenExcelTools.GetExcelColumns(templateDrawnoPath + "\\" + drawNo + ".xlsx", "Sheet1");
                                dt = KSJ.SDK.Tools.OpenXML.OpenExcelTools.LoadExcel(templateDrawnoPath + "\\" + drawNo + ".xlsx", "Sheet1", columns.ToArray());
                                if (dt != null)
                                {
                                    columnDt.Add(drawNo, dt);
                                }
                            }
                        }

                    }
                    // These three lists are written after generation: outside brackets, tunnel
                    // brackets and catenary rows. Each bracket added below is paired with exactly
                    // one catenary row that carries the same column_code. So the catenary list's
                    // length equals the length of the two bracket lists combined.
                    List<DB.ocl_mast_bracket> oclJobBracketTemplates = new List<DB.ocl_mast_bracket>();
                    List<DB.ocl_tunnel_mast_bracket> oclTunnelJobBracketTemplates = new List<DB.ocl_tunnel_mast_bracket>();
                    List<DB.ocl_catenary> oclCuatenary = new List<DB.ocl_catenary>();

                    // Library prefixes that are joined to template cell values to form the stored
                    // type strings. The units prefixes go on outside brackets and on tunnel
                    // brackets built from joint-table middle rows. The unitt prefixes go on tunnel
                    // brackets built from middle-mast tables.
                    string units1 = "隧外区间接触网族库文件\\1、基础及拉线\\隧外基础及拉线.dgnlib\\";
                    string units2 = "隧外区间接触网族库文件\\2、支吊柱\\隧外支柱.dgnlib\\";
                    string units3 = "隧外区间接触网族库文件\\3、腕臂\\通化(2016)-腕臂.dgnlib\\";
                    string units5 = "隧外区间接触网族库文件\\5、接触悬挂\\补偿装置\\通化(2016)1302-XI.dgnlib\\";

                    string unitt1 = "隧内区间接触网族库文件\\2、支吊柱\\隧内吊柱.dgnlib\\";
                    string unitt2 = "隧内区间接触网族库文件\\3、腕臂\\隧内腕臂.dgnlib\\";
                    string unitt3 = "隧内区间接触网族库文件\\5、接触悬挂\\补偿装置\\隧内补偿装置.dgnlib\\";
                    // Generation pass. Each route is placed on its own, and the position counter,
                    // the chained section state and the progress bar are set up again for each
                    // route.
                    foreach (string routName in routs)
                    {

                        Bentley.CifNET.GeometryModel.LinearEntity2dInPlan alignment = null;


                        // The route name is resolved to a plan alignment in the active model. If
                        // no such entity exists, or it is not a LinearEntity2dInPlan, the as cast
                        // gives null and the whole route is skipped without a message.
                        alignment = LinearEntityTools.GetLinearEntityFromName(routName, base.Model) as Bentley.CifNET.GeometryModel.LinearEntity2dInPlan;
                        if (alignment != null)
                        {
                            // The side comes from the name: a "2" anywhere in it selects the right
                            // side. For a name such as "K12", isLeft is false and position starts
                            // at 0, giving column codes 2, 4, 6. Other names start at -1 and give
                            // 1, 3, 5. The side also reverses the row order of joint tables, flips
                            // the sign of cx and swaps the curve columns chosen by
                            // GetRoutePosition.
                            bool isLeft = true;
                            Int32 position = -1;
                            if (routName.Contains("2"))
                            {
                                isLeft = false;
                                position = 0;
                            }



                            // A route name with no route model of the site is skipped as well.
                            RouteModel routeModel = routeModels.Find(x => x.Name == routName);
                            if (routeModel == null)
                            {
                                continue;
                            }

                            // Route blocks of this route code, in the order the query returns
                            // them. GetRoutePosition sums their lengths in exactly this order, so
                            // this order decides where each block lies along the alignment.
                            List<route_block> bmRouteJDs = new List<route_block>();
                            route_block block = new route_block();
                            // Single quotes are doubled so a code containing one stays inside the
                            // SQL string literal. A null code is first replaced by an empty string
                            // so that Replace can be called on it.
                            String blockWhere = string.Format("route_code = '{0}' ", (routeModel.Route.route_code ?? string.Empty).Replace("'", "''"));
                            bmRouteJDs = route_block.GetList(block.GetList(blockWhere));



                            // This route's models in dialog order, which is also the chain order.
                            // Each section starts where the previous one ended, so reordering
                            // models in the dialog moves every station after the first section.
                            List<OCLQuickPlaceModel> models1 = models.FindAll(x => x.CorrespondingRoute == routName);

                            string startStation = string.Empty;
                            DataTable startDt = new DataTable();
                            string middleStation = string.Empty;

                            // The tip values are cells of the 连接的锚段中间的图纸序号 column at the ends of
                            // joints. anchorTip1 is the tip on the start side of the current
                            // section, anchorTip2 is the first row of its end joint, and anchorTip
                            // is the last row, which becomes the next section's anchorTip1. All
                            // three start empty, so a route whose first model is skipped before
                            // any table is read begins its next section with an empty anchorTip1.
                            string anchorTip = string.Empty;
                            string anchorTip1 = string.Empty;
                            string anchorTip2 = string.Empty;
                            // xujNumber is the model's index in the route, 0 for the first model.
                            // armLength and preDistance carry the previous section's end-joint
                            // reach and end distance into the next section, and both start at 0.
                            int xujNumber = -1;
                            Double armLength = 0;
                            Double preDistance = 0;
                            // One progress bar per route, sized to its model count and advanced
                            // with the model index after each model that is not skipped.
                            KSJProgressBar.StartProgressBar(string.Format("正在创建{0}接触网模型数据……", routName), 0, models1.Count);
                            foreach (OCLQuickPlaceModel model in models1)
                            {
                                xujNumber++;
                                // Station strings are converted to distances along this alignment
                                // through its station equations. All later arithmetic, including
                                // InTunnel and GetRoutePosition, works in these distances.
                                Double startDistance = KSJ.SDK.CivilCorridor.StationEquationTools.GetDistanceFromStationString(alignment, model.StartStation);
                                Double endDistance = KSJ.SDK.CivilCorridor.StationEquationTools.GetDistanceFromStationString(alignment, model.EndStation);

                                // Sections after the first start at the previous model's end
                                // distance and ignore their own StartStation. If model A ends at
                                // 1000 m and model B lists a start of 1010 m, B is placed from
                                // 1000 m.
                                if (xujNumber > 0)
                                {
                                    startDistance = preDistance;
                                }
                                // This is set before any continue below, so a skipped model still
                                // moves the chain's start point to its own end.
                                preDistance = endDistance;
                                string drawNo = model.StartAnchorDrawNo;
                                string drawNo1 = model.MidtAnchorDrawNo;
                                // Only the first section of a route places a start joint, then
                                // fills intermediate masts, then places its end joint. Later
                                // sections, in the else branch, fill intermediate masts from the
                                // previous end joint onward and then place their own end joint.
                                if (xujNumber == 0)
                                {
                                    // The outside or tunnel variant of each joint drawing is
                                    // chosen by where the section starts and ends. InTunnel
                                    // compares strictly, so a start exactly at a tunnel's start
                                    // station counts as outside.
                                    if (InTunnel(alignment, startDistance, tunnelModels))
                                    {
                                        drawNo = model.StartAnchorDrawnoTunnel;
                                    }

                                    string drawNoEnd = model.EndAnchorDrawNo;
                                    if (InTunnel(alignment, endDistance, tunnelModels))
                                    {
                                        drawNoEnd = model.EndAnchorDrawnoTunnel;
                                    }


                                    DataTable startDt1 = null;
                                    // TryGetValue leaves startDt1 null when the drawing is not
                                    // cached, and the model is then skipped. xujNumber and
                                    // preDistance have already advanced, so the next model is
                                    // handled as a later section with armLength still 0.
                                    columnDt.TryGetValue(drawNo, out startDt1);
                                    if (startDt1 == null)
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        // The rows are copied into a list so the right-side
                                        // reversal changes only this list. The cached DataTable
                                        // keeps its file order for every other model and route
                                        // that shares it.
                                        List<DataRow> drs = new List<DataRow>();
                                        foreach (DataRow data in startDt1.Rows)
                                        {
                                            drs.Add(data);
                                        }
                                        if (!isLeft)
                                        {
                                            drs.Reverse();
                                        }
                                        Int32 startCount = drs.Count;
                                        // This is read after any reversal, so for the right side
                                        // it is the first row of the file. This start-side tip
                                        // sets the span parity and, for intermediate masts, which
                                        // middle-mast row applies. The start table needs at least
                                        // one row for these reads.
                                        anchorTip1 = drs[startCount - 1]["连接的锚段中间的图纸序号"].ToString();
                                        string one = drs[0]["连接的锚段中间的图纸序号"].ToString();

                                        DataTable endDt = new DataTable();
                                        // A missing end drawing skips the model in the same way as
                                        // a missing start drawing. anchorTip1 keeps the value just
                                        // read from the start table, and the next model inherits
                                        // it.
                                        columnDt.TryGetValue(drawNoEnd, out endDt);
                                        if (endDt == null)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            List<DataRow> drs1 = new List<DataRow>();
                                            foreach (DataRow data in endDt.Rows)
                                            {
                                                drs1.Add(data);
                                            }

                                            // The end joint is reversed for the right side as
                                            // well, so both joints are read in the same direction
                                            // as the masts are numbered.
                                            if (!isLeft)
                                            {
                                                drs1.Reverse();
                                            }
                                            Int32 endCount = drs1.Count;
                                            // anchorTip2 is the end joint's first row, the one
                                            // facing the section being filled, and is compared
                                            // with anchorTip1. anchorTip is the end joint's last
                                            // row and is handed on to the next section.
                                            anchorTip2 = drs1[0]["连接的锚段中间的图纸序号"].ToString();
                                            anchorTip = drs1[endCount - 1]["连接的锚段中间的图纸序号"].ToString();

                                            // The section length sets the span count. The
                                            // truncating cast counts whole 50 m spans, and the
                                            // parity is then adjusted so the count is odd exactly
                                            // when the two tips differ. For 523 m the raw count is
                                            // 10: differing tips give 11 spans of about 47.55 m,
                                            // while equal tips keep 10 spans of 52.3 m. For 575 m
                                            // the raw count is 11: equal tips give 12 spans,
                                            // differing tips keep 11.
                                            Double kuajDistance = endDistance - startDistance;
                                            Int32 spanCount = (Int32)(kuajDistance / 50);
                                            Int32 rawSpanCount = spanCount;
                                            if (spanCount % 2 == 0 && anchorTip1 != anchorTip2)
                                            {
                                                spanCount += 1;
                                            }
                                            // Tests the count from before the odd adjustment
                                            // (rawSpanCount), so at most one of the two
                                            // increments applies to a section.
                                            if (rawSpanCount % 2 == 1 && anchorTip1 == anchorTip2)
                                            {
                                                spanCount += 1;
                                            }
                                            // tempdistance is zero or infinite if spanCount is 0.
                                            // That happens when the section is under 50 m and no
                                            // increment applies.
                                            Double tempdistance = kuajDistance / spanCount;

                                            // beginpostion walks forward from the section start
                                            // and is shared, in order, by the start-joint rows,
                                            // the intermediate masts and the end-joint rows. i
                                            // starts at -1 so the first row lands on startDistance
                                            // itself, and each later advance adds one
                                            // tempdistance.
                                            Double beginpostion = startDistance;
                                            Int32 i = -1;
                                            DB.ocl_catenary catenary = new DB.ocl_catenary();
                                            DataTable valueDt = new DataTable();
                                            //起始锚段

                                            Int32 qi = 0;
                                            // One mast record is made per start-joint row, each
                                            // taking the next column number. position += 2 keeps
                                            // the side's parity across the whole route, so the
                                            // left side is numbered 1, 3, 5 and the right side 2,
                                            // 4, 6.
                                            foreach (DataRow data in drs)
                                            {
                                                qi++;
                                                position += 2;
                                                i++;

                                                if (!data["顺序"].ToString().Contains(".2"))
                                                {
                                                    // Each mast is one span on from the previous one
                                                    // (the section's first stays at its start). Rows whose
                                                    // 顺序 contains ".2" keep the previous position, so they
                                                    // share a mast location with the row before.
                                                    beginpostion = beginpostion + (i > 0 ? tempdistance : 0);
                                                }


                                                // The first and last joint rows take their column
                                                // type, arm type and height from a middle-mast table
                                                // chosen by the mast's own location. The other joint
                                                // rows read those values directly from the joint
                                                // row.
                                                if (qi == 1)
                                                {
                                                    // The tunnel test is made per mast position. So a
                                                    // joint that straddles a portal can produce both
                                                    // tunnel and outside records.
                                                    if (InTunnel(alignment, beginpostion, tunnelModels))
                                                    {
                                                        drawNo1 = model.MidAnchorDrawnoTunnel;

                                                        DB.ocl_tunnel_mast_bracket bracket = new DB.ocl_tunnel_mast_bracket();

                                                        // Tunnel column codes carry a T prefix, so T5 and 5
                                                        // are distinct codes in the Exists checks of the
                                                        // write phase.
                                                        bracket.column_code = "T" + position.ToString();


                                                        // The tunnel middle-mast table is looked up by
                                                        // drawing number, and the column, height, arm and
                                                        // carrier values below come from its rows.
                                                        columnDt.TryGetValue(drawNo1, out valueDt);
                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                        bracket.corresponding_route = routName;
                                                        // The cx signs differ inside and outside tunnels.
                                                        // Inside, the left side gets +HoleOclDistance and
                                                        // the right side -HoleOclDistance. Outside, the left
                                                        // side gets -OclDistance and the right side
                                                        // +OclDistance. With HoleOclDistance 2.5 and
                                                        // OclDistance 3.1, a left tunnel bracket has cx 2.5
                                                        // and a left outside bracket has cx -3.1.
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = HoleOclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = -HoleOclDistance;
                                                        }

                                                        // routePosition selects the arm column: 0 is
                                                        // 直线段、缓和曲线段, 1 is 曲线段曲外 and 2 is 曲线段曲内.
                                                        // GetRoutePosition returns only these three values,
                                                        // so exactly one assignment below runs.
                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                        int index = 0;
                                                        // The row's own tip cell picks the middle-mast row:
                                                        // "2" selects row 1, and any other text selects row
                                                        // 0.
                                                        if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                        {
                                                            index = 1;
                                                        }

                                                        bracket.column_type = unitt1 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                        // double.Parse throws on an empty or non-numeric
                                                        // cell. The exception reaches the catch at the end
                                                        // of PersistForState and stops the run before any
                                                        // record is written.
                                                        bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                        }

                                                        // Tunnel brackets from this branch receive only the
                                                        // anchor type and direction. No base type, anchor
                                                        // height or disconnector is set on them.
                                                        bracket.anchor_type = unitt3 + data["下锚安装图"].ToString();
                                                        bracket.anchor_direction = data["下锚方向"].ToString();
                                                        oclTunnelJobBracketTemplates.Add(bracket);

                                                        // Each bracket gets a matching catenary row with the
                                                        // same column code, grouped under the model's
                                                        // AnchorCode. Its carrier type comes from the same
                                                        // middle-mast row that supplied the bracket's
                                                        // values.
                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = "T" + position.ToString();
                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();

                                                        oclCuatenary.Add(item);
                                                    }
                                                    else
                                                    {
                                                        // For an outside first row the lookup is the same,
                                                        // plus a base type. From the joint row it also takes
                                                        // the anchor height (承力索下锚底座高度(m)) and the
                                                        // disconnector type.
                                                        drawNo1 = model.MidtAnchorDrawNo;

                                                        DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();
                                                        columnDt.TryGetValue(drawNo1, out valueDt);

                                                        bracket.column_code = position.ToString();
                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = -OclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = OclDistance;
                                                        }

                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                        int index = 0;
                                                        if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                        {
                                                            index = 1;
                                                        }
                                                        // Outside brackets prefix the base with units1 and
                                                        // the column with units2. Tunnel brackets from
                                                        // middle-mast tables use unitt1 for the column and
                                                        // set no base.
                                                        bracket.base_type = units1 + valueDt.Rows[index]["基础型号"].ToString();
                                                        bracket.column_type = units2 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                        bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                        }

                                                        bracket.anchor_type = units5 + data["下锚安装图"].ToString();
                                                        bracket.anchor_distance = double.Parse(data["承力索下锚底座高度(m)"].ToString());
                                                        bracket.anchor_direction = data["下锚方向"].ToString();
                                                        bracket.disconnector_type = data["隔离开关型号"].ToString();

                                                        oclJobBracketTemplates.Add(bracket);


                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = position.ToString();
                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                        oclCuatenary.Add(item);
                                                    }
                                                }
                                                else if (qi == drs.Count)
                                                {
                                                    // The last start-joint row gets its own location
                                                    // test. It may lie inside a tunnel even when the
                                                    // first row did not, and then it reads the tunnel
                                                    // middle-mast table instead.
                                                    if (InTunnel(alignment, beginpostion, tunnelModels))
                                                    {
                                                        drawNo1 = model.MidAnchorDrawnoTunnel;
                                                        columnDt.TryGetValue(drawNo1, out valueDt);
                                                        DB.ocl_tunnel_mast_bracket bracket = new DB.ocl_tunnel_mast_bracket();

                                                        bracket.column_code = "T" + position.ToString();

                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = HoleOclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = -HoleOclDistance;
                                                        }

                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                        int index = 0;
                                                        if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                        {
                                                            index = 1;
                                                        }
                                                        bracket.column_type = unitt1 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                        bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                        }

                                                        bracket.anchor_type = unitt3 + data["下锚安装图"].ToString();
                                                        bracket.anchor_direction = data["下锚方向"].ToString();
                                                        oclTunnelJobBracketTemplates.Add(bracket);

                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = "T" + position.ToString();
                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();

                                                        oclCuatenary.Add(item);
                                                    }
                                                    else
                                                    {
                                                        // For outside last rows the non-tunnel middle-mast
                                                        // drawing is read again rather than reusing valueDt,
                                                        // because the previous row may have switched the
                                                        // table to the tunnel variant.
                                                        drawNo1 = model.MidtAnchorDrawNo;
                                                        columnDt.TryGetValue(drawNo1, out valueDt);
                                                        DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();

                                                        bracket.column_code = position.ToString();
                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = -OclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = OclDistance;
                                                        }

                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                        int index = 0;
                                                        if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                        {
                                                            index = 1;
                                                        }
                                                        bracket.base_type = units1 + valueDt.Rows[index]["基础型号"].ToString();
                                                        bracket.column_type = units2 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                        bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                        }

                                                        bracket.anchor_type = units5 + data["下锚安装图"].ToString();
                                                        bracket.anchor_distance = double.Parse(data["承力索下锚底座高度(m)"].ToString());
                                                        bracket.anchor_direction = data["下锚方向"].ToString();
                                                        bracket.disconnector_type = data["隔离开关型号"].ToString();

                                                        oclJobBracketTemplates.Add(bracket);

                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = position.ToString();
                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                        oclCuatenary.Add(item);
                                                    }
                                                }
                                                else
                                                {
                                                    // Middle joint rows inside a tunnel record their
                                                    // station 2 m further on when 顺序 contains ".2". This
                                                    // gives the two records that share a mast position
                                                    // distinct stations: at 1050 m the second is
                                                    // stationed at 1052 m. Outside records keep
                                                    // beginpostion for both.
                                                    if (InTunnel(alignment, beginpostion, tunnelModels))
                                                    {
                                                        double stationDistance = beginpostion;
                                                        if (data["顺序"].ToString().Contains(".2"))
                                                        {
                                                            stationDistance += 2;
                                                        }

                                                        DB.ocl_tunnel_mast_bracket bracket = new DB.ocl_tunnel_mast_bracket();

                                                        bracket.column_code = "T" + position.ToString();

                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, stationDistance);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = HoleOclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = -HoleOclDistance;
                                                        }


                                                        bracket.column_type = units2 + data["钢柱型号"].ToString();

                                                        // The curve column is chosen from beginpostion, not
                                                        // from the shifted station distance, so both records
                                                        // sharing a mast get the same arm column.
                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);


                                                        bracket.column_type = units2 + data["钢柱型号"].ToString();
                                                        // These values come from the joint row itself. The
                                                        // height is read from the 腕臂安装高度 column, without the
                                                        // (m) suffix, so joint tables need that header as
                                                        // well as the suffixed names the middle-mast tables
                                                        // use.
                                                        bracket.distance = double.Parse(data["腕臂安装高度"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["曲线段曲内"].ToString();
                                                        }
                                                        oclTunnelJobBracketTemplates.Add(bracket);


                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = "T" + position.ToString();

                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        // Start-joint middle rows take the carrier type from
                                                        // 悬挂1类型(前锚段). End-joint middle rows read 悬挂2类型(后锚段)
                                                        // instead.
                                                        item.carrier_type = data["悬挂1类型(前锚段)"].ToString();

                                                        oclCuatenary.Add(item);
                                                    }
                                                    else
                                                    {
                                                        // Outside middle rows read the base, column and arm
                                                        // types from the joint row and keep its disconnector
                                                        // type, but set no anchor fields.
                                                        DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();

                                                        bracket.column_code = position.ToString();
                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = -OclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = OclDistance;
                                                        }

                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);



                                                        bracket.base_type = units1 + data["基础型号"].ToString();
                                                        bracket.column_type = units2 + data["钢柱型号"].ToString();
                                                        bracket.distance = double.Parse(data["腕臂安装高度"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["曲线段曲内"].ToString();
                                                        }
                                                        bracket.disconnector_type = data["隔离开关型号"].ToString();

                                                        oclJobBracketTemplates.Add(bracket);

                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = position.ToString();

                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        item.carrier_type = data["悬挂1类型(前锚段)"].ToString();
                                                        oclCuatenary.Add(item);
                                                    }

                                                }
                                            }

                                            Int32 qi1 = 0;
                                            if (anchorTip1 == "2")
                                            {
                                                qi1 = 1;
                                            }

                                            // Intermediate masts fill the spans left after both
                                            // joints. If the joint tables together have spanCount
                                            // rows or more, the loop body never runs.
                                            for (int y = 0; y < spanCount - startCount - endCount; y++)
                                            {
                                                // Worked example: with 11 spans and 4 rows in each
                                                // joint table, this loop runs 3 times. Each pass
                                                // takes the next column number and moves one
                                                // tempdistance on, since i is already positive after
                                                // the start joint.
                                                position += 2;
                                                i++;
                                                beginpostion = beginpostion + (i > 0 ? tempdistance : 0);


                                                if (y % 2 == 1 && qi1 == 0)
                                                {
                                                    qi1 = 1;
                                                }
                                                if (y % 2 == 1 && qi1 == 1)
                                                {
                                                    qi1 = 0;
                                                }
                                                // Only positions outside tunnels produce records in
                                                // this loop. A position inside a tunnel still uses
                                                // up its column number and its distance step, so the
                                                // codes and stations of the next record skip past
                                                // it.
                                                if (!InTunnel(alignment, beginpostion, tunnelModels))
                                                {
                                                    drawNo1 = model.MidtAnchorDrawNo;

                                                    columnDt.TryGetValue(drawNo1, out valueDt);
                                                    DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();


                                                    bracket.column_code = position.ToString();
                                                    bracket.route_code = routeModel.Route.route_code;
                                                    bracket.rail_point_code = model.RailPointCode;
                                                    bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                    bracket.corresponding_route = routName;
                                                    if (isLeft)
                                                    {
                                                        bracket.cx = -OclDistance;
                                                    }
                                                    else
                                                    {
                                                        bracket.cx = OclDistance;
                                                    }

                                                    int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                    int index = 0;
                                                    // The middle-mast row is chosen once per section, by
                                                    // the start-side tip, for every intermediate mast,
                                                    // rather than per mast.
                                                    if (anchorTip1 == "2")
                                                    {
                                                        index = 1;
                                                    }
                                                    bracket.base_type = units1 + valueDt.Rows[index]["基础型号"].ToString();
                                                    bracket.column_type = units2 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                    bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                    if (routePosition == 0)
                                                    {
                                                        bracket.carpal_arm_type = units3 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                    }
                                                    else if (routePosition == 1)
                                                    {
                                                        bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                    }
                                                    else if (routePosition == 2)
                                                    {
                                                        bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                    }
                                                    // Intermediate outside masts of the first section
                                                    // get base, column, arm and height values but no
                                                    // anchor or disconnector fields.
                                                    oclJobBracketTemplates.Add(bracket);

                                                    DB.ocl_catenary item = new DB.ocl_catenary();
                                                    item.column_code = position.ToString();
                                                    item.anchor_section_code = model.AnchorCode;
                                                    item.rail_point_code = model.RailPointCode;
                                                    item.route_code = routeModel.Route.route_code;
                                                    item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                    oclCuatenary.Add(item);

                                                }
                                            }
                                            Int32 fCount = 0;

                                            // End-joint rows continue the same position, i and
                                            // beginpostion, so their codes and stations follow
                                            // straight on from the last intermediate mast.
                                            foreach (DataRow data in drs1)
                                            {
                                                fCount++;
                                                position += 2;
                                                i++;

                                                // Worked example: at tempdistance 50, with rows 顺序
                                                // 1, 2, 2.2, 3 following a mast at 1400 m, the masts
                                                // land at 1450, 1500, 1500 and 1550 m.
                                                if (!data["顺序"].ToString().Contains(".2"))
                                                {
                                                    beginpostion = beginpostion + (i > 0 ? tempdistance : 0);
                                                }


                                                // The first and last end-joint rows use middle-mast
                                                // tables like their start-joint counterparts. The
                                                // rows between read from the joint row and use the
                                                // 悬挂2类型(后锚段) carrier type.
                                                if (fCount == 1)
                                                {

                                                    if (InTunnel(alignment, beginpostion, tunnelModels))
                                                    {
                                                        drawNo1 = model.MidAnchorDrawnoTunnel;
                                                        columnDt.TryGetValue(drawNo1, out valueDt);

                                                        DB.ocl_tunnel_mast_bracket bracket = new DB.ocl_tunnel_mast_bracket();

                                                        bracket.column_code = "T" + position.ToString();


                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = HoleOclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = -HoleOclDistance;
                                                        }

                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                        int index = 0;
                                                        if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                        {
                                                            index = 1;
                                                        }


                                                        bracket.column_type = unitt1 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                        bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                        }
                                                        bracket.anchor_type = unitt3 + data["下锚安装图"].ToString();
                                                        bracket.anchor_direction = data["下锚方向"].ToString();
                                                        oclTunnelJobBracketTemplates.Add(bracket);

                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = "T" + position.ToString();
                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();

                                                        oclCuatenary.Add(item);
                                                    }
                                                    else
                                                    {
                                                        drawNo1 = model.MidtAnchorDrawNo;


                                                        columnDt.TryGetValue(drawNo1, out valueDt);

                                                        DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();

                                                        bracket.column_code = position.ToString();
                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = -OclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = OclDistance;
                                                        }

                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                        int index = 0;
                                                        if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                        {
                                                            index = 1;
                                                        }
                                                        bracket.base_type = units1 + valueDt.Rows[index]["基础型号"].ToString();
                                                        bracket.column_type = units2 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                        bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                        }
                                                        // An outside first row of the end joint gets the
                                                        // anchor fields but, unlike the start joint's first
                                                        // row, no disconnector type.
                                                        bracket.anchor_type = units5 + data["下锚安装图"].ToString();
                                                        bracket.anchor_distance = double.Parse(data["承力索下锚底座高度(m)"].ToString());
                                                        bracket.anchor_direction = data["下锚方向"].ToString();

                                                        oclJobBracketTemplates.Add(bracket);

                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = position.ToString();
                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                        oclCuatenary.Add(item);
                                                    }
                                                }
                                                else if (fCount == endCount)
                                                {
                                                    if (InTunnel(alignment, beginpostion, tunnelModels))
                                                    {
                                                        drawNo1 = model.MidAnchorDrawnoTunnel;
                                                        columnDt.TryGetValue(drawNo1, out valueDt);


                                                        DB.ocl_tunnel_mast_bracket bracket = new DB.ocl_tunnel_mast_bracket();

                                                        bracket.column_code = "T" + position.ToString();

                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = HoleOclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = -HoleOclDistance;
                                                        }

                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                        int index = 0;
                                                        if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                        {
                                                            index = 1;
                                                        }
                                                        bracket.column_type = unitt1 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                        bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                        }
                                                        bracket.anchor_type = unitt3 + data["下锚安装图"].ToString();
                                                        bracket.anchor_direction = data["下锚方向"].ToString();
                                                        oclTunnelJobBracketTemplates.Add(bracket);

                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = "T" + position.ToString();

                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();

                                                        oclCuatenary.Add(item);
                                                    }
                                                    else
                                                    {
                                                        drawNo1 = model.MidtAnchorDrawNo;


                                                        columnDt.TryGetValue(drawNo1, out valueDt);
                                                        DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();

                                                        bracket.column_code = position.ToString();
                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = -OclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = OclDistance;
                                                        }

                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                        int index = 0;
                                                        if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                        {
                                                            index = 1;
                                                        }
                                                        bracket.base_type = units1 + valueDt.Rows[index]["基础型号"].ToString();
                                                        bracket.column_type = units2 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                        bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                        }
                                                        bracket.anchor_type = units5 + data["下锚安装图"].ToString();
                                                        bracket.anchor_distance = double.Parse(data["承力索下锚底座高度(m)"].ToString());
                                                        bracket.anchor_direction = data["下锚方向"].ToString();

                                                        oclJobBracketTemplates.Add(bracket);

                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = position.ToString();
                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                        oclCuatenary.Add(item);
                                                    }
                                                }
                                                else
                                                {
                                                    // End-joint middle rows inside a tunnel apply the
                                                    // same 2 m station offset to rows whose 顺序 contains
                                                    // ".2".
                                                    if (InTunnel(alignment, beginpostion, tunnelModels))
                                                    {
                                                        double stationDistance = beginpostion;
                                                        if (data["顺序"].ToString().Contains(".2"))
                                                        {
                                                            stationDistance += 2;
                                                        }


                                                        DB.ocl_tunnel_mast_bracket bracket = new DB.ocl_tunnel_mast_bracket();

                                                        bracket.column_code = "T" + position.ToString();

                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, stationDistance);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = HoleOclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = -HoleOclDistance;
                                                        }


                                                        bracket.column_type = units2 + data["钢柱型号"].ToString();

                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);


                                                        bracket.column_type = units2 + data["钢柱型号"].ToString();
                                                        bracket.distance = double.Parse(data["腕臂安装高度"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["曲线段曲内"].ToString();
                                                        }

                                                        oclTunnelJobBracketTemplates.Add(bracket);


                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = "T" + position.ToString();
                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        // The carrier type for end-joint middle rows comes
                                                        // from 悬挂2类型(后锚段) of the joint row.
                                                        item.carrier_type = data["悬挂2类型(后锚段)"].ToString();

                                                        oclCuatenary.Add(item);
                                                    }
                                                    else
                                                    {
                                                        DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();

                                                        bracket.column_code = position.ToString();
                                                        bracket.route_code = routeModel.Route.route_code;
                                                        bracket.rail_point_code = model.RailPointCode;
                                                        bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                        bracket.corresponding_route = routName;
                                                        if (isLeft)
                                                        {
                                                            bracket.cx = -OclDistance;
                                                        }
                                                        else
                                                        {
                                                            bracket.cx = OclDistance;
                                                        }

                                                        int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);


                                                        bracket.base_type = units1 + data["基础型号"].ToString();
                                                        bracket.column_type = units2 + data["钢柱型号"].ToString();
                                                        bracket.distance = double.Parse(data["腕臂安装高度"].ToString());
                                                        if (routePosition == 0)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["直线段、缓和曲线段"].ToString();
                                                        }
                                                        else if (routePosition == 1)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["曲线段曲外"].ToString();
                                                        }
                                                        else if (routePosition == 2)
                                                        {
                                                            bracket.carpal_arm_type = units3 + data["曲线段曲内"].ToString();
                                                        }
                                                        // Outside end-joint middle rows take the
                                                        // disconnector type from the joint row and set no
                                                        // anchor fields.
                                                        bracket.disconnector_type = data["隔离开关型号"].ToString();
                                                        oclJobBracketTemplates.Add(bracket);

                                                        DB.ocl_catenary item = new DB.ocl_catenary();
                                                        item.column_code = position.ToString();
                                                        item.anchor_section_code = model.AnchorCode;
                                                        item.rail_point_code = model.RailPointCode;
                                                        item.route_code = routeModel.Route.route_code;
                                                        item.carrier_type = data["悬挂2类型(后锚段)"].ToString();
                                                        oclCuatenary.Add(item);
                                                    }
                                                }
                                            }

                                            // armLength is the end joint's reach measured in
                                            // spans: (endCount - 1) × tempdistance, for example 3
                                            // × 47.55 ≈ 142.6 m for 4 rows. The next section
                                            // shortens its length by this amount and places its
                                            // first mast there. anchorTip becomes that section's
                                            // start-side tip.
                                            armLength = (endCount - 1) * tempdistance;
                                            anchorTip1 = anchorTip;
                                        }
                                    }
                                }
                                else
                                {
                                    // Later sections need only an end drawing, chosen outside or
                                    // tunnel by the end distance. Their start side is the previous
                                    // section's end joint, so no start table is read.
                                    string drawNoEnd = model.EndAnchorDrawNo;
                                    if (InTunnel(alignment, endDistance, tunnelModels))
                                    {
                                        drawNoEnd = model.EndAnchorDrawnoTunnel;
                                    }


                                    DataTable endDt = new DataTable();
                                    columnDt.TryGetValue(drawNoEnd, out endDt);
                                    if (endDt == null)
                                    {
                                        // An uncached end drawing skips this model. armLength and
                                        // anchorTip1 keep the earlier section's values, while
                                        // preDistance has already moved on to this model's end.
                                        continue;
                                    }
                                    else
                                    {
                                        List<DataRow> drs1 = new List<DataRow>();
                                        foreach (DataRow data in endDt.Rows)
                                        {
                                            drs1.Add(data);
                                        }

                                        // The rows are reversed for the right side, as in the
                                        // first section. The copy leaves the cached table's order
                                        // untouched.
                                        if (!isLeft)
                                        {
                                            drs1.Reverse();
                                        }
                                        Int32 endCount = drs1.Count;
                                        anchorTip2 = drs1[0]["连接的锚段中间的图纸序号"].ToString();
                                        anchorTip = drs1[endCount - 1]["连接的锚段中间的图纸序号"].ToString();

                                        // Worked example: a previous end of 1000 m, this end at
                                        // 1600 m and an armLength of 142.6 m give 457.4 m, a raw
                                        // count of 9 spans. Equal tips make that 10 spans of 45.74
                                        // m, and the first intermediate mast sits at 1142.6 m.
                                        Double kuajDistance = endDistance - startDistance - armLength;
                                        Int32 spanCount = (Int32)(kuajDistance / 50);
                                        Int32 rawSpanCount = spanCount;
                                        // The same parity rule as in the first section: the span
                                        // count ends up odd exactly when the inherited tip differs
                                        // from this end joint's first tip.
                                        if (spanCount % 2 == 0 && anchorTip1 != anchorTip2)
                                        {
                                            spanCount += 1;
                                        }
                                        if (rawSpanCount % 2 == 1 && anchorTip1 == anchorTip2)
                                        {
                                            spanCount += 1;
                                        }
                                        Double tempdistance = kuajDistance / spanCount;
                                        // Because i starts at -1, the first intermediate mast of a
                                        // later section sits at startDistance + armLength, the
                                        // point reached by the previous end joint's reach.
                                        Double beginpostion = startDistance + armLength;
                                        Int32 i = -1;
                                        DB.ocl_catenary catenary = new DB.ocl_catenary();
                                        DataTable valueDt = new DataTable();
                                        Int32 q = 0;
                                        Int32 qi1 = 0;
                                        if (anchorTip1 == "2")
                                        {
                                            qi1 = 1;
                                        }

                                        // This loop places spanCount - endCount intermediate
                                        // masts, 10 - 4 = 6 in the example. Unlike the
                                        // first-section loop it also creates tunnel records,
                                        // taking their types from the tunnel middle-mast table.
                                        for (int y = 0; y < spanCount - endCount; y++)
                                        {
                                            position += 2;
                                            i++;
                                            beginpostion = beginpostion + (i > 0 ? tempdistance : 0);

                                            if (y % 2 == 1 && qi1 == 0)
                                            {
                                                qi1 = 1;
                                            }
                                            if (y % 2 == 1 && qi1 == 1)
                                            {
                                                qi1 = 0;
                                            }
                                            // The per-mast tunnel test chooses the middle-mast
                                            // drawing, the cx sign, the library prefixes and
                                            // whether the T prefix is added to the code.
                                            if (InTunnel(alignment, beginpostion, tunnelModels))
                                            {
                                                drawNo1 = model.MidAnchorDrawnoTunnel;

                                                columnDt.TryGetValue(drawNo1, out valueDt);
                                                DB.ocl_tunnel_mast_bracket bracket = new DB.ocl_tunnel_mast_bracket();


                                                bracket.column_code = "T" + position.ToString();
                                                bracket.route_code = routeModel.Route.route_code;
                                                bracket.rail_point_code = model.RailPointCode;
                                                bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                bracket.corresponding_route = routName;
                                                if (isLeft)
                                                {
                                                    bracket.cx = HoleOclDistance;
                                                }
                                                else
                                                {
                                                    bracket.cx = -HoleOclDistance;
                                                }

                                                int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                int index = 0;
                                                // The row choice follows the start-side tip for
                                                // every intermediate mast of the section. Here that
                                                // tip is the previous section's end tip.
                                                if (anchorTip1 == "2")
                                                {
                                                    index = 1;
                                                }
                                                bracket.column_type = unitt1 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                if (routePosition == 0)
                                                {
                                                    bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                }
                                                else if (routePosition == 1)
                                                {
                                                    bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                }
                                                else if (routePosition == 2)
                                                {
                                                    bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                }

                                                oclTunnelJobBracketTemplates.Add(bracket);

                                                DB.ocl_catenary item = new DB.ocl_catenary();
                                                item.column_code = "T" + position.ToString();
                                                item.anchor_section_code = model.AnchorCode;
                                                item.rail_point_code = model.RailPointCode;
                                                item.route_code = routeModel.Route.route_code;
                                                item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                oclCuatenary.Add(item);
                                            }
                                            else
                                            {
                                                drawNo1 = model.MidtAnchorDrawNo;

                                                columnDt.TryGetValue(drawNo1, out valueDt);
                                                DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();


                                                bracket.column_code = position.ToString();
                                                bracket.route_code = routeModel.Route.route_code;
                                                bracket.rail_point_code = model.RailPointCode;
                                                bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                bracket.corresponding_route = routName;
                                                if (isLeft)
                                                {
                                                    bracket.cx = -OclDistance;
                                                }
                                                else
                                                {
                                                    bracket.cx = OclDistance;
                                                }

                                                int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                int index = 0;
                                                if (anchorTip1 == "2")
                                                {
                                                    index = 1;
                                                }
                                                bracket.base_type = units1 + valueDt.Rows[index]["基础型号"].ToString();
                                                bracket.column_type = units2 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                if (routePosition == 0)
                                                {
                                                    bracket.carpal_arm_type = units3 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                }
                                                else if (routePosition == 1)
                                                {
                                                    bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                }
                                                else if (routePosition == 2)
                                                {
                                                    bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                }
                                                // Outside intermediate masts of later sections take
                                                // the disconnector type from the middle-mast row,
                                                // while those of the first section set none.
                                                bracket.disconnector_type = valueDt.Rows[index]["隔离开关型号"].ToString();

                                                oclJobBracketTemplates.Add(bracket);

                                                DB.ocl_catenary item = new DB.ocl_catenary();
                                                item.column_code = position.ToString();
                                                item.anchor_section_code = model.AnchorCode;
                                                item.rail_point_code = model.RailPointCode;
                                                item.route_code = routeModel.Route.route_code;
                                                item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                oclCuatenary.Add(item);
                                            }
                                        }

                                        // The end joint of a later section is handled row by row
                                        // like the first section's end joint, continuing the same
                                        // counters, so its codes follow the intermediate masts.
                                        foreach (DataRow data in drs1)
                                        {
                                            q++;
                                            position = position + 2;
                                            i++;
                                            if (!data["顺序"].ToString().Contains(".2"))
                                            {
                                                beginpostion = beginpostion + (i > 0 ? tempdistance : 0);

                                            }



                                            if (q == 1)
                                            {
                                                if (InTunnel(alignment, beginpostion, tunnelModels))
                                                {
                                                    drawNo1 = model.MidAnchorDrawnoTunnel;
                                                    columnDt.TryGetValue(drawNo1, out valueDt);

                                                    DB.ocl_tunnel_mast_bracket bracket = new DB.ocl_tunnel_mast_bracket();

                                                    bracket.column_code = "T" + position.ToString();

                                                    bracket.route_code = routeModel.Route.route_code;
                                                    bracket.rail_point_code = model.RailPointCode;
                                                    bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                    bracket.corresponding_route = routName;
                                                    if (isLeft)
                                                    {
                                                        bracket.cx = HoleOclDistance;
                                                    }
                                                    else
                                                    {
                                                        bracket.cx = -HoleOclDistance;
                                                    }

                                                    int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                    int index = 0;
                                                    if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                    {
                                                        index = 1;
                                                    }


                                                    bracket.column_type = unitt1 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                    bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                    if (routePosition == 0)
                                                    {
                                                        bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                    }
                                                    else if (routePosition == 1)
                                                    {
                                                        bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                    }
                                                    else if (routePosition == 2)
                                                    {
                                                        bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                    }
                                                    bracket.anchor_type = unitt3 + data["下锚安装图"].ToString();
                                                    bracket.anchor_direction = data["下锚方向"].ToString();
                                                    oclTunnelJobBracketTemplates.Add(bracket);

                                                    DB.ocl_catenary item = new DB.ocl_catenary();
                                                    item.column_code = "T" + position.ToString();
                                                    item.anchor_section_code = model.AnchorCode;
                                                    item.rail_point_code = model.RailPointCode;
                                                    item.route_code = routeModel.Route.route_code;
                                                    item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                    oclCuatenary.Add(item);
                                                }
                                                else
                                                {
                                                    drawNo1 = model.MidtAnchorDrawNo;


                                                    columnDt.TryGetValue(drawNo1, out valueDt);

                                                    DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();

                                                    bracket.column_code = position.ToString();
                                                    bracket.route_code = routeModel.Route.route_code;
                                                    bracket.rail_point_code = model.RailPointCode;
                                                    bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                    bracket.corresponding_route = routName;
                                                    if (isLeft)
                                                    {
                                                        bracket.cx = -OclDistance;
                                                    }
                                                    else
                                                    {
                                                        bracket.cx = OclDistance;
                                                    }

                                                    int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                    int index = 0;
                                                    if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                    {
                                                        index = 1;
                                                    }
                                                    bracket.base_type = units1 + valueDt.Rows[index]["基础型号"].ToString();
                                                    bracket.column_type = units2 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                    bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                    if (routePosition == 0)
                                                    {
                                                        bracket.carpal_arm_type = units3 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                    }
                                                    else if (routePosition == 1)
                                                    {
                                                        bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                    }
                                                    else if (routePosition == 2)
                                                    {
                                                        bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                    }

                                                    // Outside first rows here get the anchor height and
                                                    // direction from the joint row. As in the first
                                                    // section's end joint, no disconnector type is set.
                                                    bracket.anchor_type = units5 + data["下锚安装图"].ToString();
                                                    bracket.anchor_distance = double.Parse(data["承力索下锚底座高度(m)"].ToString());
                                                    bracket.anchor_direction = data["下锚方向"].ToString();

                                                    oclJobBracketTemplates.Add(bracket);

                                                    DB.ocl_catenary item = new DB.ocl_catenary();
                                                    item.column_code = position.ToString();
                                                    item.anchor_section_code = model.AnchorCode;
                                                    item.rail_point_code = model.RailPointCode;
                                                    item.route_code = routeModel.Route.route_code;
                                                    item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                    oclCuatenary.Add(item);
                                                }
                                            }
                                            else if (q == endCount)
                                            {
                                                if (InTunnel(alignment, beginpostion, tunnelModels))
                                                {
                                                    drawNo1 = model.MidAnchorDrawnoTunnel;
                                                    columnDt.TryGetValue(drawNo1, out valueDt);


                                                    DB.ocl_tunnel_mast_bracket bracket = new DB.ocl_tunnel_mast_bracket();

                                                    bracket.column_code = "T" + position.ToString();

                                                    bracket.route_code = routeModel.Route.route_code;
                                                    bracket.rail_point_code = model.RailPointCode;
                                                    bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                    bracket.corresponding_route = routName;
                                                    if (isLeft)
                                                    {
                                                        bracket.cx = HoleOclDistance;
                                                    }
                                                    else
                                                    {
                                                        bracket.cx = -HoleOclDistance;
                                                    }

                                                    int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                    int index = 0;
                                                    if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                    {
                                                        index = 1;
                                                    }


                                                    bracket.column_type = unitt1 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                    bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                    if (routePosition == 0)
                                                    {
                                                        bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                    }
                                                    else if (routePosition == 1)
                                                    {
                                                        bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                    }
                                                    else if (routePosition == 2)
                                                    {
                                                        bracket.carpal_arm_type = unitt2 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                    }
                                                    bracket.anchor_type = unitt3 + data["下锚安装图"].ToString();
                                                    bracket.anchor_direction = data["下锚方向"].ToString();
                                                    oclTunnelJobBracketTemplates.Add(bracket);

                                                    DB.ocl_catenary item = new DB.ocl_catenary();
                                                    item.column_code = "T" + position.ToString();
                                                    item.anchor_section_code = model.AnchorCode;
                                                    item.rail_point_code = model.RailPointCode;
                                                    item.route_code = routeModel.Route.route_code;
                                                    item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                    oclCuatenary.Add(item);
                                                }
                                                else
                                                {
                                                    drawNo1 = model.MidtAnchorDrawNo;


                                                    columnDt.TryGetValue(drawNo1, out valueDt);
                                                    DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();

                                                    bracket.column_code = position.ToString();
                                                    bracket.route_code = routeModel.Route.route_code;
                                                    bracket.rail_point_code = model.RailPointCode;
                                                    bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                    bracket.corresponding_route = routName;
                                                    if (isLeft)
                                                    {
                                                        bracket.cx = -OclDistance;
                                                    }
                                                    else
                                                    {
                                                        bracket.cx = OclDistance;
                                                    }

                                                    int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);
                                                    int index = 0;
                                                    if (data["连接的锚段中间的图纸序号"].ToString() == "2")
                                                    {
                                                        index = 1;
                                                    }
                                                    bracket.base_type = units1 + valueDt.Rows[index]["基础型号"].ToString();
                                                    bracket.column_type = units2 + valueDt.Rows[index]["钢柱型号"].ToString();
                                                    bracket.distance = double.Parse(valueDt.Rows[index]["腕臂安装高度(m)"].ToString());
                                                    if (routePosition == 0)
                                                    {
                                                        bracket.carpal_arm_type = units3 + valueDt.Rows[index]["直线段、缓和曲线段"].ToString();
                                                    }
                                                    else if (routePosition == 1)
                                                    {
                                                        bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲外"].ToString();
                                                    }
                                                    else if (routePosition == 2)
                                                    {
                                                        bracket.carpal_arm_type = units3 + valueDt.Rows[index]["曲线段曲内"].ToString();
                                                    }

                                                    bracket.anchor_type = units5 + data["下锚安装图"].ToString();
                                                    bracket.anchor_distance = double.Parse(data["承力索下锚底座高度(m)"].ToString());
                                                    bracket.anchor_direction = data["下锚方向"].ToString();

                                                    oclJobBracketTemplates.Add(bracket);

                                                    DB.ocl_catenary item = new DB.ocl_catenary();
                                                    item.column_code = position.ToString();
                                                    item.anchor_section_code = model.AnchorCode;
                                                    item.rail_point_code = model.RailPointCode;
                                                    item.route_code = routeModel.Route.route_code;
                                                    item.carrier_type = valueDt.Rows[index]["悬挂类型"].ToString();
                                                    oclCuatenary.Add(item);
                                                }
                                            }
                                            else
                                            {
                                                // Tunnel middle rows of this end joint follow the
                                                // same rules as before: the station is offset for
                                                // rows whose 顺序 contains ".2", the values come from
                                                // the joint row, and the carrier type comes from
                                                // 悬挂2类型(后锚段).
                                                if (InTunnel(alignment, beginpostion, tunnelModels))
                                                {
                                                    double stationDistance = beginpostion;
                                                    if (data["顺序"].ToString().Contains(".2"))
                                                    {
                                                        stationDistance += 2;
                                                    }


                                                    DB.ocl_tunnel_mast_bracket bracket = new DB.ocl_tunnel_mast_bracket();

                                                    bracket.column_code = "T" + position.ToString();

                                                    bracket.route_code = routeModel.Route.route_code;
                                                    bracket.rail_point_code = model.RailPointCode;
                                                    bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, stationDistance);
                                                    bracket.corresponding_route = routName;
                                                    if (isLeft)
                                                    {
                                                        bracket.cx = HoleOclDistance;
                                                    }
                                                    else
                                                    {
                                                        bracket.cx = -HoleOclDistance;
                                                    }


                                                    bracket.column_type = units2 + data["钢柱型号"].ToString();

                                                    int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);


                                                    bracket.column_type = units2 + data["钢柱型号"].ToString();
                                                    bracket.distance = double.Parse(data["腕臂安装高度"].ToString());
                                                    if (routePosition == 0)
                                                    {
                                                        bracket.carpal_arm_type = units3 + data["直线段、缓和曲线段"].ToString();
                                                    }
                                                    else if (routePosition == 1)
                                                    {
                                                        bracket.carpal_arm_type = units3 + data["曲线段曲外"].ToString();
                                                    }
                                                    else if (routePosition == 2)
                                                    {
                                                        bracket.carpal_arm_type = units3 + data["曲线段曲内"].ToString();
                                                    }

                                                    oclTunnelJobBracketTemplates.Add(bracket);


                                                    DB.ocl_catenary item = new DB.ocl_catenary();
                                                    item.column_code = "T" + position.ToString();

                                                    item.anchor_section_code = model.AnchorCode;
                                                    item.rail_point_code = model.RailPointCode;
                                                    item.route_code = routeModel.Route.route_code;
                                                    item.carrier_type = data["悬挂2类型(后锚段)"].ToString();

                                                    oclCuatenary.Add(item);
                                                }
                                                else
                                                {
                                                    DB.ocl_mast_bracket bracket = new DB.ocl_mast_bracket();

                                                    bracket.column_code = position.ToString();
                                                    bracket.route_code = routeModel.Route.route_code;
                                                    bracket.rail_point_code = model.RailPointCode;
                                                    bracket.station = KSJ.SDK.CivilCorridor.StationEquationTools.GetStationStringFromDistance(alignment, beginpostion);
                                                    bracket.corresponding_route = routName;
                                                    if (isLeft)
                                                    {
                                                        bracket.cx = -OclDistance;
                                                    }
                                                    else
                                                    {
                                                        bracket.cx = OclDistance;
                                                    }

                                                    int routePosition = GetRoutePosition(beginpostion, bmRouteJDs, isLeft);


                                                    bracket.base_type = units1 + data["基础型号"].ToString();
                                                    bracket.column_type = units2 + data["钢柱型号"].ToString();
                                                    bracket.distance = double.Parse(data["腕臂安装高度"].ToString());
                                                    if (routePosition == 0)
                                                    {
                                                        bracket.carpal_arm_type = units3 + data["直线段、缓和曲线段"].ToString();
                                                    }
                                                    else if (routePosition == 1)
                                                    {
                                                        bracket.carpal_arm_type = units3 + data["曲线段曲外"].ToString();
                                                    }
                                                    else if (routePosition == 2)
                                                    {
                                                        bracket.carpal_arm_type = units3 + data["曲线段曲内"].ToString();
                                                    }
                                                    oclJobBracketTemplates.Add(bracket);

                                                    DB.ocl_catenary item = new DB.ocl_catenary();
                                                    item.column_code = position.ToString();
                                                    item.anchor_section_code = model.AnchorCode;
                                                    item.rail_point_code = model.RailPointCode;
                                                    item.route_code = routeModel.Route.route_code;
                                                    item.carrier_type = data["悬挂2类型(后锚段)"].ToString();
                                                    oclCuatenary.Add(item);
                                                }

                                            }
                                        }
                                        // The same hand-off as in the first section. The next
                                        // section starts (endCount - 1) spans past this section's
                                        // end distance, with this end joint's last tip as its
                                        // start tip.
                                        armLength = tempdistance * (endCount - 1);
                                        anchorTip1 = anchorTip;
                                    }
                                }
                                // Only models that were not skipped reach this point, so the bar
                                // lags behind when drawings were missing.
                                KSJProgressBar.UpdateProgressBar(xujNumber, model.AnchorCode);
                            }
                            // Closed for each route before the next route opens its own bar.
                            KSJProgressBar.EndProgressBar();
                        }

                    }


                    // Write phase, which starts only after every route has been generated. Each
                    // record is updated when Exists finds its rail point and column code, and
                    // added otherwise. Outside brackets are written first, then tunnel brackets,
                    // then catenary rows.
                    KSJProgressBar.StartProgressBar("正在写入隧外区间……", 0, oclJobBracketTemplates.Count);

                    int writeCount = 0;
                    foreach (var item in oclJobBracketTemplates)
                    {
                        writeCount++;
                        if (item.Exists(item.rail_point_code, item.column_code))
                        {
                            item.Update();
                        }
                        else
                        {
                            item.Add();
                        }
                        KSJProgressBar.UpdateProgressBar(writeCount, "");
                    }
                    KSJProgressBar.EndProgressBar();

                    KSJProgressBar.StartProgressBar("正在写入隧内区间……", 0, oclTunnelJobBracketTemplates.Count);
                    // The counter is reset so each progress bar counts its own list from 1.
                    writeCount = 0;
                    foreach (var item in oclTunnelJobBracketTemplates)
                    {
                        writeCount++;
                        if (item.Exists(item.rail_point_code, item.column_code))
                        {
                            item.Update();
                        }
                        else
                        {
                            item.Add();
                        }
                        KSJProgressBar.UpdateProgressBar(writeCount, "");
                    }
                    KSJProgressBar.EndProgressBar();

                    KSJProgressBar.StartProgressBar("正在写入接触悬挂……", 0, oclCuatenary.Count);
                    writeCount = 0;
                    // Catenary rows are written after both bracket lists, in the order their
                    // brackets were generated.
                    foreach (var item in oclCuatenary)
                    {
                        writeCount++;
                        // Keyed on rail point, anchor section and column code.
                        if (item.Exists(item.rail_point_code, item.anchor_section_code, item.column_code))
                        {
                            item.Update();
                        }
                        else
                        {
                            item.Add();
                        }
                        KSJProgressBar.UpdateProgressBar(writeCount, "");
                    }
                    KSJProgressBar.EndProgressBar();

                }
                // Both key-ins run synchronously once writing is done, and also after a cancelled
                // dialog. The early returns above and any exception skip them.
                KSJKeyIn.SynchronizedKeyIn("EBDOCLCmd CreateOCLSectionModels");
                KSJKeyIn.SynchronizedKeyIn("EBDOCLCmd CreateOCLTunnelSectionModels");
            }
            catch (Exception ex)
            {
                // Any exception lands here, such as a failed double.Parse, a middle-mast table
                // that was not cached or a joint table without rows. The full exception text is
                // shown and the key-ins above are not issued.
                MessageBox.Show(ex.ToString());
            }
        }


        /// <summary>
        /// Returns true when the distance lies strictly between some tunnel's start and end
        /// distances on this alignment. Tunnel stations are converted again on every call, and the
        /// first match returns. With a tunnel from 1200 m to 1800 m, 1500 gives true while 1200 and
        /// 1800 give false, and an empty list gives false.
        /// </summary>
        private bool InTunnel(LinearEntity2dInPlan alignment, Double distance, List<TunnelModel> tunnelModels)
        {
            bool result = false;
            foreach (var item in tunnelModels)
            {
                Double tunnelStart = KSJ.SDK.CivilCorridor.StationEquationTools.GetDistanceFromStationString(alignment, item.StartStation);
                Double tunnelEnd = KSJ.SDK.CivilCorridor.StationEquationTools.GetDistanceFromStationString(alignment, item.EndStation);
                if (tunnelStart < distance && distance < tunnelEnd)
                {
                    result = true;
                    return result;
                }
            }
            return result;
        }

        /// <summary>
        /// Classifies a distance by the route block that contains it. The result is 0 unless a
        /// block of type "a" contains the distance; such a block gives 1 or 2 depending on its
        /// direction and the side. Block bounds are cumulative lengths from 0 in list order,
        /// compared strictly.
        /// </summary>
        private int GetRoutePosition(Double distance, List<route_block> bmRouteJDs, bool isLeft = true)
        {
            Int32 routePosition = 0;
            Double distance1 = 0;
            Double distance2 = 0;

            // Worked example: blocks of 300 m and 200 m cover (0, 300) and (300, 500). A distance
            // of 400 m falls in the second block, while exactly 300 m falls in neither and returns
            // 0. The loop does not stop at a match, but the strict bounds let at most one block
            // match.
            for (int i = 0; i < bmRouteJDs.Count; i++)
            {
                distance1 = distance2;
                distance2 += bmRouteJDs[i].block_length;
                if (distance1 < distance && distance < distance2)
                {
                    // For type "a", direction "l" gives 2 on the left side and 1 on the right, and
                    // direction "r" gives 1 on the left and 2 on the right. Any other direction
                    // leaves 0.
                    if (bmRouteJDs[i].block_type == "a")
                    {

                        if (bmRouteJDs[i].block_direction == "l")
                        {
                            if (isLeft)
                            {
                                routePosition = 2;
                            }
                            else
                            {
                                routePosition = 1;
                            }
                        }
                        if (bmRouteJDs[i].block_direction == "r")
                        {
                            if (isLeft)
                            {
                                routePosition = 1;
                            }
                            else
                            {
                                routePosition = 2;
                            }
                        }
                    }
                }
            }
            return routePosition;
        }

        #region 数据获取与保存
        private void SetJointInfos()
        {
        }
        #endregion


    }
}

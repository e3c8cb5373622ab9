/*
 * Redraws the overhead wires of the active site from the database: CreateCatenary groups the
 * catenary and additional-line rows by route and anchor section, and turns each route code into a
 * plan alignment. For each column it gathers the column's tagged elements and sets its distance
 * along that alignment with SetDistance before the wires are built. All tagged item-type instances
 * are read once at the start and matched by code in memory. The old section-tagged elements are
 * deleted only after every route has been processed.
 */
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.Objects;
using Bentley.DgnPlatformNET.DgnEC;
using Bentley.DgnPlatformNET.Elements;
using Bentley.MstnPlatformNET;
using milavan.BIMDesign.ItemType;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using KSJ.SDK.CivilCorridor;
using KSJ.SDK.MstnNet;
using KSJ.SDK.PlatformNET.ItemType;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace milavan.BIMDesign.OCL
{
    public partial class PublicFunMethods
    {
        /// <summary>
        /// 按锚段生成全部接触线、承力索和吊弦，再生成附加线
        /// Rebuilds every anchor section of the active site, route by route (the flow of
        /// ModifyOCLModelCommand, for all sections): the columns' placed cells give their points
        /// (GetMBInfos), CreateCable builds the wires, then the additional lines of kinds one and
        /// two; a station builds its lines with CreateAdditionalLine from columnCells. routeName turns
        /// a route code into the alignment's name. Elements tagged with a section code (the old
        /// wires and additional lines) are deleted at the end. The problem list goes to the .txt
        /// beside the drawing.
        /// </summary>
        public static void CreateCatenary(IObjectSpace objectSpace, GeometricModel geometricModel, Func<string, string> routeName, bool bStation, List<CellHeaderElement> columnCells = null)
        {
            string site = ProjectManager.Instance.ActiveRailPointCode;
            List<OCLCatenaryModel> catenaryModels = new OCLCatenaryModel().GetOCLCatenaryModel(site);
            List<OCLAdditionalLineModelOne> ones = new OCLAdditionalLineModelOne().GetOCLAdditionalLineModelOne(site);
            // Stations read no second-additional-line rows, so that table adds no sections or
            // routes to the lists below.
            List<OCLAdditionalLineModelTwo> twos = bStation ? new List<OCLAdditionalLineModelTwo>() : new OCLAdditionalLineModelTwo().GetOCLAdditionalLineModelTwo(site);
            List<OCLProjectInfosItemType> itemtypes = new List<OCLProjectInfosItemType>();
            foreach (IDgnECInstance each in KSJItemType.FindAllInstance<OCLProjectInfosItemType>(Session.Instance.GetActiveDgnModel()))
            {
                OCLProjectInfosItemType itemtype = new OCLProjectInfosItemType(each);
                itemtype.Detach();
                itemtypes.Add(itemtype);
            }
            // A tagged element whose ColumnCode equals any of these section codes is marked for
            // deletion. Because the list is built from instances read before anything is created,
            // elements made below are never in it.
            List<string> sections = catenaryModels.Select(x => x.AnchorSectionCode).Concat(ones.Select(x => x.AnchorSectionCode)).Concat(twos.Select(x => x.AnchorSectionCode)).ToList();
            List<Element> delete_itemtypes = itemtypes.Where(x => sections.Contains(x.ColumnCode)).Select(x => x.ItemTypeElement).ToList();
            List<string> errorColumnCodes = new List<string>();
            // Routes come from all three tables, so a route with only additional lines still has
            // them built, and Distinct gives each route a single pass.
            foreach (string routeCode in catenaryModels.Select(x => x.RouteCode).Concat(ones.Select(x => x.RouteCode)).Concat(twos.Select(x => x.RouteCode)).Distinct().ToList())
            {
                string name = routeName(routeCode);
                LinearEntity2dInPlan line = name == null ? null : LinearEntityTools.GetLinearEntityFromName(name, geometricModel) as LinearEntity2dInPlan;
                // A route whose code has no name, or whose name finds no plan alignment, is
                // skipped without an entry in errorColumnCodes. Its old section-tagged elements
                // are still deleted at the end.
                if (line == null)
                {
                    continue;
                }
                List<OCLCatenaryModel> routeModels = catenaryModels.FindAll(x => x.RouteCode == routeCode);
                foreach (string section in routeModels.Select(x => x.AnchorSectionCode).Distinct().ToList())
                {
                    List<OCLCatenaryModel> dmodels = routeModels.FindAll(x => x.AnchorSectionCode == section);
                    List<MastAndBracketInfo> infos = new List<MastAndBracketInfo>();
                    KSJProgressBar.StartProgressBar(string.Format("正在创建股道{0}-{1}接触线，承力索和吊弦……", line.Name, section), 0, dmodels.Count);
                    for (int i = 0; i < dmodels.Count; i++)
                    {
                        List<Element> columnElements = itemtypes.Where(x => x.ColumnCode == dmodels[i].ColumnCode).Select(x => x.ItemTypeElement).ToList();
                        MastAndBracketInfo info = GetMBInfos(columnElements, dmodels[i], ref errorColumnCodes, bStation);
                        // Only an info whose ColumnCode matches the row is kept, and any other
                        // result leaves that column out of the wires. GetMBInfos receives
                        // errorColumnCodes by ref to record problems.
                        if (info.ColumnCode == dmodels[i].ColumnCode)
                        {
                            SetDistance(info, line);
                            infos.Add(info);
                        }
                        KSJProgressBar.UpdateProgressBar(i + 1, dmodels[i].ColumnCode);
                    }
                    // A section where no column matched builds no cable, but the progress bar is
                    // still closed below.
                    if (infos.Count > 0)
                    {
                        CreateCable(objectSpace, geometricModel, infos, line, section, bStation);
                    }
                    KSJProgressBar.EndProgressBar();
                }
                if (bStation)
                {
                    // For a station, additional lines are built from columnCells instead of the
                    // one and two tables, and the continue skips those tables for this route.
                    CreateAdditionalLine(objectSpace, geometricModel, routeCode, line, columnCells, true);
                    continue;
                }
                List<OCLAdditionalLineModelOne> routeOnes = ones.FindAll(x => x.RouteCode == routeCode);
                foreach (string section in routeOnes.Select(x => x.AnchorSectionCode).Distinct().ToList())
                {
                    CreateAdditionalLineOne(objectSpace, geometricModel, line, itemtypes, routeOnes.FindAll(x => x.AnchorSectionCode == section), section, bStation);
                }
                List<OCLAdditionalLineModelTwo> routeTwos = twos.FindAll(x => x.RouteCode == routeCode);
                foreach (string section in routeTwos.Select(x => x.AnchorSectionCode).Distinct().ToList())
                {
                    CreateAdditionalLineTwo(objectSpace, geometricModel, line, itemtypes, routeTwos.FindAll(x => x.AnchorSectionCode == section), section, bStation);
                }
            }
            // Old section-tagged elements are removed only after every route has been processed,
            // including any skipped ones.
            foreach (Element element in delete_itemtypes)
            {
                element.DeleteFromModel();
            }
            if (errorColumnCodes.Count > 0)
            {
                // The list is written beside the drawing with its extension changed, so site.dgn
                // becomes site.txt, overwritten on each run and then opened with its default
                // program.
                string strPath = Path.ChangeExtension(GeneralUtil.ComApp.ActiveDesignFile.FullName, "txt");
                File.WriteAllLines(strPath, errorColumnCodes, Encoding.Default);
                Process.Start(strPath);
            }
        }

        /// <summary>
        /// 支柱沿线路的距离：GetMBInfos leaves Distance 0; CreateCable puts a centre anchorage's
        /// drops at its neighbours' distances along the route, so it is taken from the mast's station.
        /// </summary>
        public static void SetDistance(MastAndBracketInfo info, LinearEntity2dInPlan line)
        {
            string site = ProjectManager.Instance.ActiveRailPointCode;
            // Looks up the station in the open-line mast table first, then in the tunnel mast
            // table when that row is missing. Both constructors leave Station null when no row
            // matches.
            string station = new MastAndBracketModel(site, info.ColumnCode).Station ?? new TunnelMastAndBracketModel(site, info.ColumnCode).Station;
            // When neither table gives a station, Distance stays as GetMBInfos left it.
            if (station != null)
            {
                info.Distance = StationEquationTools.GetDistanceFromStationString(line, station);
            }
        }
    }
}

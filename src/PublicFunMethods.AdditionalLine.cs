/*
 * Builds the 3D wires of the additional lines along one track alignment and tags each as a model
 * element with project item data. Records of the first kind are grouped by anchor section; for
 * each section the columns are ordered by distance along the alignment, points are read from their
 * placed cells, sag points are inserted between control points, and the chain becomes a temporary
 * alignment and corridor whose mesh surfaces are added to the model. When bStation is false,
 * records of the second kind are then handled per section the same way, giving a feedback wire and
 * a PW wire. Mast, tunnel mast and hardbeam models are looked up again from the active rail point
 * code at each stage rather than carried between loops.
 */
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.Objects;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.ItemType;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using KSJ.PublicFunc.Util;
using KSJ.SDK.CivilCorridor;
using KSJ.SDK.CivilNet;
using KSJ.SDK.DomainModel;
using KSJ.SDK.MstnNet;
using KSJ.SDK.PlatformNET.ItemType;
using System;
using System.Collections.Generic;
using System.IO;

namespace milavan.BIMDesign.OCL
{
    public partial class PublicFunMethods
    {
        /// <summary>
        /// 创建附加导线
        /// </summary>
        public static void CreateAdditionalLine(IObjectSpace objectSpace, GeometricModel geometricModel, string routeCode, LinearEntity2dInPlan alignment, List<CellHeaderElement> columnCells, bool bStation = false)
        {
            // First-kind records are read for the active rail point code and kept only when
            // RouteCode equals routeCode. An empty result skips the whole first part; the method
            // then goes on to the second part, or ends when bStation is true.
            List<OCLAdditionalLineModelOne> AdditionalLineModelOnes = new OCLAdditionalLineModelOne().GetOCLAdditionalLineModelOne(ProjectManager.Instance.ActiveRailPointCode).FindAll(c => c.RouteCode == routeCode);
            List<string> AdditionalLineSectionCodes = new List<string>();
            // Distinct anchor section codes are gathered in first-seen order, so sections are
            // built in the order their first record appears. Several records of one section
            // collapse to one entry.
            foreach (OCLAdditionalLineModelOne additionalLineModel in AdditionalLineModelOnes)
            {
                if (!AdditionalLineSectionCodes.Contains(additionalLineModel.AnchorSectionCode)) AdditionalLineSectionCodes.Add(additionalLineModel.AnchorSectionCode);
            }
            // StartProgressBar and EndProgressBar both sit inside this block, so with no section
            // neither is called.
            if (AdditionalLineSectionCodes.Count > 0)
            {
                bool isOutAdditionalLine = true;
                // Each section is built on its own lists and yields at most one wire, AF or PW,
                // depending on its code.
                foreach (string sectionCode in AdditionalLineSectionCodes)
                {
                    // A section code containing "PW" is built as a PW wire, any other as an outer
                    // (AF) wire.
                    isOutAdditionalLine = !sectionCode.Contains("PW");
                    int recordCount = 0;
                    // The lists ending in 2 hold at most one control point per column and define
                    // the spans for sag insertion; the other two hold every vertex of the finished
                    // wire. Only the pair that matches isOutAdditionalLine is turned into a wire
                    // after the loop.
                    List<DPoint3d> listPointAF = new List<DPoint3d>();
                    List<DPoint3d> listPointAF2 = new List<DPoint3d>();
                    List<DPoint3d> listPointPW = new List<DPoint3d>();
                    List<DPoint3d> listPointPW2 = new List<DPoint3d>();
                    List<AdditionalLineInfo> lineInfos = new List<AdditionalLineInfo>();
                    // Each record of the section becomes an AdditionalLineInfo with its column
                    // code and a distance along the alignment; the distance is read only by the
                    // sort below.
                    foreach (OCLAdditionalLineModelOne item in AdditionalLineModelOnes.FindAll(c => c.AnchorSectionCode == sectionCode))
                    {
                        recordCount++;
                        AdditionalLineInfo info = new AdditionalLineInfo();
                        if (!bStation)
                        {
                            // A MastAndBracketModel whose ColumnCode differs from the requested
                            // code is taken to mean the column is not a regular mast, and the
                            // tunnel mast model for that code is loaded instead. The same
                            // ColumnCode test recurs throughout the method to choose between the
                            // model kinds.
                            MastAndBracketModel mastAndBracketModel = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);
                            TunnelMastAndBracketModel tunnelMast = new TunnelMastAndBracketModel();
                            if (mastAndBracketModel.ColumnCode != item.ColumnCode)
                                tunnelMast = new TunnelMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);

                            // The station string of whichever model matched is turned into a
                            // distance on the given alignment. For a tunnel column the first
                            // result is computed and then replaced.
                            var dis = StationEquationTools.GetDistanceFromStationString(alignment, mastAndBracketModel.Station);
                            if (mastAndBracketModel.ColumnCode != item.ColumnCode)
                                dis = StationEquationTools.GetDistanceFromStationString(alignment, tunnelMast.Station);
                            info.Distance = dis;
                        }
                        else
                        {
                            // With bStation set, a column that is not a regular mast is looked up
                            // as a hardbeam mast, and the mast named by its hardbeam's ColumnCode1
                            // supplies the station. A column hung from a hardbeam whose
                            // ColumnCode1 mast lies at distance 250.0 thus sorts at 250.0.
                            MastAndBracketModel mastAndBracketModel = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);
                            HardbeamMastAndBracketModel hardbeamMast = new HardbeamMastAndBracketModel();
                            if (mastAndBracketModel.ColumnCode != item.ColumnCode)
                            {
                                hardbeamMast = new HardbeamMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);
                                OCLHardbeamModel oCLHardbeam = new OCLHardbeamModel(ProjectManager.Instance.ActiveRailPointCode, hardbeamMast.HardbeamCode);
                                // mastAndBracketModel is replaced by the ColumnCode1 mast here,
                                // and only its Station is read afterwards.
                                mastAndBracketModel = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, oCLHardbeam.ColumnCode1);
                            }

                            info.Distance = StationEquationTools.GetDistanceFromStationString(alignment, mastAndBracketModel.Station);
                        }
                        info.ColumnCode = item.ColumnCode;
                        lineInfos.Add(info);
                    }
                    // Sorting by distance makes index 0 the first column along the alignment and
                    // the last index the final one, which decides below which columns are treated
                    // as section ends. List.Sort is not stable, so columns with equal distances
                    // have no fixed order.
                    lineInfos.Sort((x, y) => x.Distance.CompareTo(y.Distance));
                    // A bar is started for every section, while a single EndProgressBar after the
                    // section loop closes them.
                    KSJProgressBar.StartProgressBar(string.Format("正在创建股道{0}-{1}附加导线1……", alignment.Name, sectionCode), 0, lineInfos.Count);
                    for (int i = 0; i < lineInfos.Count; i++)
                    {
                        AdditionalLineInfo item = lineInfos[i];
                        // A column with no placed cell of that name adds no points but keeps its
                        // index. If the first sorted column has no cell, index 1 is then handled
                        // as a middle column, not as a section end.
                        CellHeaderElement cellHeaderElement = columnCells.Find(c => c.Name == item.ColumnCode);
                        if (cellHeaderElement != null)
                        {
                            // The models are loaded again for the column itself. In the bStation
                            // case this is the column's own hardbeam mast model, not the
                            // ColumnCode1 mast used for its distance, and its AdditionalLine1Type
                            // gives the cell name.
                            MastAndBracketModel mastAndBracketModel = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);
                            TunnelMastAndBracketModel tunnelMast = new TunnelMastAndBracketModel();
                            HardbeamMastAndBracketModel hardbeamMast = new HardbeamMastAndBracketModel();
                            if (mastAndBracketModel.ColumnCode != item.ColumnCode)
                            {
                                if (!bStation)
                                    tunnelMast = new TunnelMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);
                                else
                                    hardbeamMast = new HardbeamMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);
                            }

                            string cellName = string.Empty;
                            // The cell name is the file name part of a path built from the
                            // template folder and AdditionalLine1Type. A null or empty type leaves
                            // a path ending in a separator, so Path.GetFileName returns an empty
                            // string and the column adds nothing; a type holding folders keeps
                            // only its last part.
                            string filePath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + mastAndBracketModel.AdditionalLine1Type;
                            if (mastAndBracketModel.ColumnCode != item.ColumnCode)
                            {
                                if (!bStation)
                                    filePath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + tunnelMast.AdditionalLine1Type;
                                else
                                    filePath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + hardbeamMast.AdditionalLine1Type;
                            }

                            cellName = Path.GetFileName(filePath);
                            // The first column is a section end and adds a single point, chosen
                            // from two candidates by where they project along the alignment.
                            if (i == 0)
                            {
                                if (!string.IsNullOrEmpty(cellName))
                                {
                                    if (mastAndBracketModel.ColumnCode == item.ColumnCode)
                                    {
                                        // For a regular mast on an outer wire, P2 to P5 are read
                                        // from the nested cell, and P2 and P3 are the two
                                        // candidates compared below.
                                        if (isOutAdditionalLine)
                                        {
                                            item.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P2");
                                            item.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P3");
                                            item.ptAnchorAF3 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P4");
                                            item.ptAnchorAF4 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P5");

                                            // Both candidates are projected perpendicular onto the
                                            // plan alignment, and the one with the larger
                                            // DistanceAlong, further towards the next column, is
                                            // taken: projections at 104.8 and 105.2 pick the point
                                            // at 105.2. If either projection is null the column
                                            // adds no point.
                                            LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF1);
                                            LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF2);
                                            if (linearPoint1 != null && linearPoint2 != null)
                                            {
                                                // The chosen point goes into both lists, so it is a
                                                // span end for sag insertion and also a vertex of
                                                // the wire.
                                                if (linearPoint1.DistanceAlong > linearPoint2.DistanceAlong)
                                                {
                                                    listPointAF2.Add(item.ptAnchorAF1);
                                                    listPointAF.Add(item.ptAnchorAF1);
                                                }
                                                else
                                                {
                                                    listPointAF2.Add(item.ptAnchorAF2);
                                                    listPointAF.Add(item.ptAnchorAF2);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // A PW wire on a regular mast compares the cell's P0
                                            // and P1 instead, with the same larger-DistanceAlong
                                            // rule.
                                            item.ptAnchorPW1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P0");
                                            item.ptAnchorPW2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P1");

                                            LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorPW1);
                                            LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorPW2);
                                            if (linearPoint1 != null && linearPoint2 != null)
                                            {
                                                if (linearPoint1.DistanceAlong > linearPoint2.DistanceAlong)
                                                {
                                                    listPointPW2.Add(item.ptAnchorPW1);
                                                    listPointPW.Add(item.ptAnchorPW1);
                                                }
                                                else
                                                {
                                                    listPointPW2.Add(item.ptAnchorPW2);
                                                    listPointPW.Add(item.ptAnchorPW2);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A tunnel or hardbeam column compares P0 and P1 with the
                                        // larger-DistanceAlong rule, and the chosen point is added
                                        // to the AF lists.
                                        item.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P0");
                                        item.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P1");

                                        LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF1);
                                        LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF2);
                                        if (linearPoint1 != null && linearPoint2 != null)
                                        {
                                            if (linearPoint1.DistanceAlong > linearPoint2.DistanceAlong)
                                            {
                                                listPointAF2.Add(item.ptAnchorAF1);
                                                listPointAF.Add(item.ptAnchorAF1);
                                            }
                                            else
                                            {
                                                listPointAF2.Add(item.ptAnchorAF2);
                                                listPointAF.Add(item.ptAnchorAF2);
                                            }
                                        }
                                    }
                                }

                            }
                            else if (i == lineInfos.Count - 1)
                            {
                                // The last column mirrors the first but keeps the candidate with
                                // the smaller DistanceAlong, the one facing back towards the
                                // previous column: projections at 512.4 and 512.9 pick 512.4. A
                                // section with a single column runs only the first-column branch.
                                if (!string.IsNullOrEmpty(cellName))
                                {
                                    if (mastAndBracketModel.ColumnCode == item.ColumnCode)
                                    {
                                        if (isOutAdditionalLine)
                                        {
                                            item.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P2");
                                            item.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P3");
                                            item.ptAnchorAF3 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P4");
                                            item.ptAnchorAF4 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P5");

                                            LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF1);
                                            LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF2);
                                            if (linearPoint1 != null && linearPoint2 != null)
                                            {
                                                if (linearPoint1.DistanceAlong < linearPoint2.DistanceAlong)
                                                {
                                                    listPointAF2.Add(item.ptAnchorAF1);
                                                    listPointAF.Add(item.ptAnchorAF1);
                                                }
                                                else
                                                {
                                                    listPointAF2.Add(item.ptAnchorAF2);
                                                    listPointAF.Add(item.ptAnchorAF2);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            item.ptAnchorPW1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P0");
                                            item.ptAnchorPW2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P1");

                                            LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorPW1);
                                            LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorPW2);
                                            if (linearPoint1 != null && linearPoint2 != null)
                                            {
                                                if (linearPoint1.DistanceAlong < linearPoint2.DistanceAlong)
                                                {
                                                    listPointPW2.Add(item.ptAnchorPW1);
                                                    listPointPW.Add(item.ptAnchorPW1);
                                                }
                                                else
                                                {
                                                    listPointPW2.Add(item.ptAnchorPW2);
                                                    listPointPW.Add(item.ptAnchorPW2);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        item.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P0");
                                        item.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P1");

                                        LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF1);
                                        LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF2);
                                        if (linearPoint1 != null && linearPoint2 != null)
                                        {
                                            // The test is written the other way round here, adding
                                            // AF2 when AF1 lies further along, which again keeps
                                            // the point with the smaller DistanceAlong.
                                            if (linearPoint1.DistanceAlong > linearPoint2.DistanceAlong)
                                            {
                                                listPointAF2.Add(item.ptAnchorAF2);
                                                listPointAF.Add(item.ptAnchorAF2);
                                            }
                                            else
                                            {
                                                listPointAF2.Add(item.ptAnchorAF1);
                                                listPointAF.Add(item.ptAnchorAF1);
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A middle column is not a section end; all the points it reads
                                // are kept instead of one being chosen by projection.
                                if (!string.IsNullOrEmpty(cellName))
                                {
                                    if (mastAndBracketModel.ColumnCode == item.ColumnCode)
                                    {
                                        if (isOutAdditionalLine)
                                        {
                                            // For an outer wire P2, P3 and P4 all become wire
                                            // vertices in that order, and P3 alone is the control
                                            // point that bounds the sag spans on either side.
                                            item.ptAF1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P2");
                                            item.ptAF2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P3");
                                            item.ptAF3 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P4");

                                            listPointAF2.Add(item.ptAF2);
                                            listPointAF.Add(item.ptAF1);
                                            listPointAF.Add(item.ptAF2);
                                            listPointAF.Add(item.ptAF3);
                                        }
                                        else
                                        {
                                            item.ptPW1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P0");
                                            item.ptPW2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P1");

                                            // The PW control point is the midpoint of P0 and P1:
                                            // P0 at (0, 0, 6.0) and P1 at (0, 0.4, 6.2) give (0,
                                            // 0.2, 6.1). The midpoint is not added to the wire,
                                            // only P0 and P1.
                                            listPointPW2.Add((item.ptPW1 + item.ptPW2) * 0.5);
                                            listPointPW.Add(item.ptPW1);
                                            listPointPW.Add(item.ptPW2);
                                        }
                                    }
                                    else
                                    {
                                        // Tunnel and hardbeam middle columns read P2 to P4 into
                                        // the AF lists in the same way as an outer wire on a
                                        // regular mast.
                                        item.ptAF1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P2");
                                        item.ptAF2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P3");
                                        item.ptAF3 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P4");

                                        listPointAF2.Add(item.ptAF2);
                                        listPointAF.Add(item.ptAF1);
                                        listPointAF.Add(item.ptAF2);
                                        listPointAF.Add(item.ptAF3);
                                    }
                                }
                            }
                        }
                        // The bar advances for every index, including columns that added nothing.
                        KSJProgressBar.UpdateProgressBar(i, item.ColumnCode);
                    }
                    if (isOutAdditionalLine)
                    {
                        // Control points are ordered by ascending Z before spans are formed, so
                        // each span joins neighbours in elevation order rather than distance
                        // order: control Z values 6.2, 6.0 and 6.1 give spans 6.0 to 6.1 and 6.1
                        // to 6.2.
                        listPointAF2.Sort((x, y) => x.Z.CompareTo(y.Z));
                        //插入索力点
                        int insertPointNum = 6;
                        // Fewer than two control points give no spans, and the wire then holds
                        // only the points read from the cells.
                        for (int i = 0; i < listPointAF2.Count - 1; i++)
                        {
                            DPoint3d startPoint = listPointAF2[i];
                            DPoint3d endPoint = listPointAF2[i + 1];

                            // The span length is the straight 3D distance between the two control
                            // points, and the inserted points lie on that straight line before
                            // their Z is replaced.
                            var distance = startPoint.Distance(endPoint);
                            // Each span is split into six equal steps. For example, a 60 m span
                            // gives steps of 10 m; the five inner points are added, as the end
                            // control point is in the wire already.
                            var deltaDis = distance / insertPointNum;
                            var vector = endPoint - startPoint;
                            // The direction is normalised so that n * deltaDis below is a distance
                            // measured from startPoint.
                            vector.NormalizeInPlace();

                            for (int n = 1; n < insertPointNum; n++)
                            {
                                //根据弧垂表，算出z
                                DPoint3d insertPoint = DPoint3d.Add(startPoint, vector, n * deltaDis);//插入的点
                                // The interpolated Z is discarded: each inserted point starts at
                                // the start point's elevation and is lowered by what GetCableInfos
                                // returns for its distance into the span, the span length and both
                                // end heights, for the AF wire type. A start Z of 6.00 and a
                                // returned 0.15 give 5.85.
                                insertPoint.Z = startPoint.Z;
                                var sag = GetCableInfos(n * deltaDis, distance, startPoint.Z, endPoint.Z, LineType.AF);
                                insertPoint.Z -= sag;
                                listPointAF.Add(insertPoint);
                            }
                        }
                        // The whole wire, cell points and inserted points together, is sorted by
                        // ascending Z, and that order is what the alignment builder receives.
                        listPointAF.Sort((x, y) => x.Z.CompareTo(y.Z));

                        // An empty wire list, for instance when every column lacked a cell or cell
                        // name, builds nothing for this section.
                        if (listPointAF.Count > 0)
                        {
                            // The points become a temporary alignment in the geometric model; it
                            // serves only as the corridor's path and is deleted at the end of the
                            // block.
                            LinearEntity2dInPlan alignment2 = AlignmentUtil.CreateAlignmentByPointsAndElements(objectSpace, geometricModel, listPointAF, "ocl", "Alignment\\Geom_Baseline");
                            // Transient mode starts after the alignment exists, and the corridor,
                            // its template drop and PersistTransients all follow inside it.
                            objectSpace.StartTransientMode();

                            Corridor cableCorridor = CorridorTools.NewCorridor(alignment2, alignment2.Name, objectSpace, geometricModel);
                            // The new corridor is persisted before the template drop is added to
                            // it.
                            objectSpace.PersistChanges(cableCorridor);
                            string filePathCable = Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
                            // The drop uses the template named 承力索 from line.itl in the
                            // application data templates folder, from distance 0 to the full plan
                            // length of the temporary alignment, with 20 as the interval argument.
                            CorridorTools.AddCorridorDrop(cableCorridor, filePathCable, "承力索", 0, alignment2.PlanGeometry.Length, 20, objectSpace, geometricModel);
                            objectSpace.PersistTransients();

                            // Only MeshSurfaceEntity results become elements; an entity whose
                            // object key maps to no element is skipped.
                            foreach (var item in cableCorridor.GetGeometricEntitiesForExport())
                            {
                                if (item is MeshSurfaceEntity)
                                {
                                    Element element = KSJPresentationEnabler.GetElementByObjectKey(objectSpace.GetObjectKey(item));
                                    if (element != null)
                                    {
                                        // The element is added to the model before the item type
                                        // is attached to it.
                                        element.AddToModel();
                                        // The ID joins "FJDX1-AF" with the section code.
                                        // ColumnCode carries the section code, not a column code.
                                        // Name is the type of the section's first record.
                                        KSJItemType iType = new OCLProjectInfosItemType(element) { ID = "FJDX1-AF" + sectionCode, ColumnCode = sectionCode, Classification = "导线", Name = AdditionalLineModelOnes.Find(c => c.AnchorSectionCode == sectionCode).AdditionallineType };
                                        iType.Attach();
                                    }
                                }
                            }

                            // Deletion comes after the export loop, which reads the corridor's
                            // entities, and the corridor goes before the alignment it was built
                            // on.
                            KSJDomainModelManager.DeleteKSJObject(objectSpace, cableCorridor);
                            KSJDomainModelManager.DeleteKSJObject(objectSpace, alignment2);
                        }
                    }
                    else
                    {
                        // The PW branch repeats the outer branch with its own lists and
                        // LineType.PW, and differs only in the span loop below.
                        listPointPW2.Sort((x, y) => x.Z.CompareTo(y.Z));
                        //插入索力点
                        int insertPointNum = 6;
                        for (int i = 0; i < listPointPW2.Count - 1; i++)
                        {
                            DPoint3d startPoint = listPointPW2[i];
                            DPoint3d endPoint = listPointPW2[i + 1];

                            var distance = startPoint.Distance(endPoint);
                            var deltaDis = distance / insertPointNum;
                            var vector = endPoint - startPoint;
                            vector.NormalizeInPlace();

                            // With the break below, three control points, so two spans, give 6 + 5
                            // = 11 inserted points.
                            for (int n = 1; n <= insertPointNum; n++)
                            {
                                // A middle column's control point is the P0/P1 midpoint, not in the
                                // wire, but the last span ends on an anchor point that is.
                                if (n == insertPointNum && i == listPointPW2.Count - 2) break;
                                //根据弧垂表，算出z
                                DPoint3d insertPoint = DPoint3d.Add(startPoint, vector, n * deltaDis);//插入的点
                                insertPoint.Z = startPoint.Z;
                                var sag = GetCableInfos(n * deltaDis, distance, startPoint.Z, endPoint.Z, LineType.PW);
                                insertPoint.Z -= sag;
                                listPointPW.Add(insertPoint);
                            }
                        }
                        listPointPW.Sort((x, y) => x.Z.CompareTo(y.Z));

                        if (listPointPW.Count > 0)
                        {
                            // The PW wire is built with the same alignment, corridor and template
                            // steps as the AF wire.
                            LinearEntity2dInPlan alignment2 = AlignmentUtil.CreateAlignmentByPointsAndElements(objectSpace, geometricModel, listPointPW, "ocl", "Alignment\\Geom_Baseline");
                            objectSpace.StartTransientMode();

                            Corridor cableCorridor = CorridorTools.NewCorridor(alignment2, alignment2.Name, objectSpace, geometricModel);
                            objectSpace.PersistChanges(cableCorridor);
                            string filePathCable = Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
                            CorridorTools.AddCorridorDrop(cableCorridor, filePathCable, "承力索", 0, alignment2.PlanGeometry.Length, 20, objectSpace, geometricModel);
                            objectSpace.PersistTransients();

                            foreach (var item in cableCorridor.GetGeometricEntitiesForExport())
                            {
                                if (item is MeshSurfaceEntity)
                                {
                                    Element element = KSJPresentationEnabler.GetElementByObjectKey(objectSpace.GetObjectKey(item));
                                    if (element != null)
                                    {
                                        element.AddToModel();
                                        // Find cannot return null here, since sectionCode was
                                        // collected from this same record list.
                                        KSJItemType iType = new OCLProjectInfosItemType(element) { ID = "FJDX1-PW" + sectionCode, ColumnCode = sectionCode, Classification = "导线", Name = AdditionalLineModelOnes.Find(c => c.AnchorSectionCode == sectionCode).AdditionallineType };
                                        iType.Attach();
                                    }
                                }
                            }

                            KSJDomainModelManager.DeleteKSJObject(objectSpace, cableCorridor);
                            KSJDomainModelManager.DeleteKSJObject(objectSpace, alignment2);
                        }
                    }
                }
                KSJProgressBar.EndProgressBar();
            }


            // The second wire kind is built only when bStation is false; with bStation set the
            // method ends after the first part.
            if (!bStation)
            {
                // Second-kind records are read the same way, filtered by routeCode, with their
                // distinct anchor section codes kept in first-seen order.
                List<OCLAdditionalLineModelTwo> AdditionalLineModelTwos = new OCLAdditionalLineModelTwo().GetOCLAdditionalLineModelTwo(ProjectManager.Instance.ActiveRailPointCode).FindAll(c => c.RouteCode == routeCode);
                List<string> AdditionalLineSectionCodes2 = new List<string>();
                foreach (OCLAdditionalLineModelTwo additionalLineModel in AdditionalLineModelTwos)
                {
                    if (!AdditionalLineSectionCodes2.Contains(additionalLineModel.AnchorSectionCode)) AdditionalLineSectionCodes2.Add(additionalLineModel.AnchorSectionCode);
                }
                // With no second-kind section the method returns before any second progress bar is
                // started.
                if (AdditionalLineSectionCodes2.Count == 0) return;

                int sectionCount = 0;
                foreach (var sectionCode in AdditionalLineSectionCodes2)
                {
                    sectionCount++;
                    // Per section, listPointMidControl and listPointAF collect the feedback wire
                    // of regular masts, while listPointControl and listPointPW collect points from
                    // tunnel columns; listPointAF and listPointPW each become a wire if not empty.
                    List<DPoint3d> listPointControl = new List<DPoint3d>();
                    List<DPoint3d> listPointMidControl = new List<DPoint3d>();
                    List<DPoint3d> listPointAF = new List<DPoint3d>();
                    List<DPoint3d> listPointPW = new List<DPoint3d>();
                    List<AdditionalLineInfo> lineInfos = new List<AdditionalLineInfo>();
                    foreach (OCLAdditionalLineModelTwo item in AdditionalLineModelTwos.FindAll(c => c.AnchorSectionCode == sectionCode))
                    {
                        AdditionalLineInfo info = new AdditionalLineInfo();
                        // The distance comes from the regular mast or, failing the ColumnCode
                        // test, the tunnel mast; no hardbeam lookup is made here, as this part
                        // runs only when bStation is false.
                        MastAndBracketModel mastAndBracketModel = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);
                        TunnelMastAndBracketModel tunnelMast = new TunnelMastAndBracketModel();
                        if (mastAndBracketModel.ColumnCode != item.ColumnCode)
                            tunnelMast = new TunnelMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);

                        var dis = StationEquationTools.GetDistanceFromStationString(alignment, mastAndBracketModel.Station);
                        if (mastAndBracketModel.ColumnCode != item.ColumnCode)
                            dis = StationEquationTools.GetDistanceFromStationString(alignment, tunnelMast.Station);

                        info.ColumnCode = item.ColumnCode;
                        info.Distance = dis;
                        lineInfos.Add(info);
                    }
                    KSJProgressBar.StartProgressBar(string.Format("正在创建股道{0}-{1}附加导线2……", alignment.Name, sectionCode), 0, lineInfos.Count);
                    lineInfos.Sort((x, y) => x.Distance.CompareTo(y.Distance));
                    for (int i = 0; i < lineInfos.Count; i++)
                    {
                        AdditionalLineInfo item = lineInfos[i];
                        CellHeaderElement cellHeaderElement = columnCells.Find(c => c.Name == item.ColumnCode);
                        if (cellHeaderElement != null)
                        {
                            MastAndBracketModel mastAndBracketModel = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);
                            TunnelMastAndBracketModel tunnelMast = new TunnelMastAndBracketModel();
                            if (mastAndBracketModel.ColumnCode != item.ColumnCode)
                                tunnelMast = new TunnelMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);

                            // Regular masts get two cell names, one from AdditionalLine1Type and
                            // one from AdditionalLine2Type, each reduced to its file name part.
                            // Either may come out empty, and then its block is skipped.
                            string filePath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + mastAndBracketModel.AdditionalLine1Type;
                            if (mastAndBracketModel.ColumnCode != item.ColumnCode)
                                filePath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + tunnelMast.AdditionalLine1Type;
                            string cellName = Path.GetFileName(filePath);

                            string cellName2 = string.Empty;
                            filePath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + mastAndBracketModel.AdditionalLine2Type;
                            if (mastAndBracketModel.ColumnCode != item.ColumnCode)
                                filePath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + tunnelMast.AdditionalLine2Type;
                            cellName2 = Path.GetFileName(filePath);

                            // Regular masts feed listPointMidControl and listPointAF; tunnel
                            // columns, in the else branch, feed listPointControl and listPointPW.
                            if (mastAndBracketModel.ColumnCode == item.ColumnCode)
                            {
                                if (i == 0)
                                {
                                    if (!string.IsNullOrEmpty(cellName))
                                    {
                                        // Here P4, not P3, is read into ptAnchorAF2 and compared
                                        // with P2, and the larger DistanceAlong wins as for the
                                        // first column in part one.
                                        item.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P2");
                                        item.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P4");
                                        item.ptAnchorAF3 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P3");
                                        item.ptAnchorAF4 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P5");

                                        LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF1);
                                        LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF2);
                                        if (linearPoint1 != null && linearPoint2 != null)
                                        {
                                            if (linearPoint1.DistanceAlong > linearPoint2.DistanceAlong)
                                            {
                                                listPointMidControl.Add(item.ptAnchorAF1);
                                                listPointAF.Add(item.ptAnchorAF1);
                                            }
                                            else
                                            {
                                                listPointMidControl.Add(item.ptAnchorAF2);
                                                listPointAF.Add(item.ptAnchorAF2);
                                            }
                                        }
                                    }

                                    // The second cell is read after the first and overwrites the
                                    // anchor fields, so a first column with both cell names can
                                    // add two control points, one from each cell.
                                    if (!string.IsNullOrEmpty(cellName2))
                                    {
                                        item.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P2");
                                        item.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P4");
                                        item.ptAnchorAF3 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P3");
                                        item.ptAnchorAF4 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P5");
                                        // A P2 within 0.001 of the origin on all three axes
                                        // switches to the P0/P1 pair: their midpoint becomes a
                                        // control point and both become wire vertices. A P2 at (0,
                                        // 0, 0.002) is off the origin by this test and goes to the
                                        // projection choice instead.
                                        if (MathUtility.DoubleEqual(item.ptAnchorAF1.X, 0, 0.001) && MathUtility.DoubleEqual(item.ptAnchorAF1.Y, 0, 0.001) && MathUtility.DoubleEqual(item.ptAnchorAF1.Z, 0, 0.001))
                                        {
                                            item.ptFeedbackLine1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P0");
                                            item.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P1");
                                            listPointMidControl.Add((item.ptFeedbackLine1 + item.ptFeedbackLine2) * 0.5);
                                            listPointAF.Add(item.ptFeedbackLine1);
                                            listPointAF.Add(item.ptFeedbackLine2);
                                        }
                                        else
                                        {
                                            // Otherwise the P2/P4 choice is made exactly as for
                                            // the first cell.
                                            LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF1);
                                            LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF2);
                                            if (linearPoint1 != null && linearPoint2 != null)
                                            {
                                                if (linearPoint1.DistanceAlong > linearPoint2.DistanceAlong)
                                                {
                                                    listPointMidControl.Add(item.ptAnchorAF1);
                                                    listPointAF.Add(item.ptAnchorAF1);
                                                }
                                                else
                                                {
                                                    listPointMidControl.Add(item.ptAnchorAF2);
                                                    listPointAF.Add(item.ptAnchorAF2);
                                                }
                                            }
                                        }
                                    }
                                }
                                else if (i == lineInfos.Count - 1)
                                {
                                    // The last regular mast repeats the first-column steps for
                                    // both cells, keeping the smaller DistanceAlong each time.
                                    if (!string.IsNullOrEmpty(cellName))
                                    {
                                        item.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P2");
                                        item.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P4");
                                        item.ptAnchorAF3 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P3");
                                        item.ptAnchorAF4 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName, "P5");

                                        LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF1);
                                        LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF2);
                                        if (linearPoint1 != null && linearPoint2 != null)
                                        {
                                            if (linearPoint1.DistanceAlong > linearPoint2.DistanceAlong)
                                            {
                                                listPointMidControl.Add(item.ptAnchorAF2);
                                                listPointAF.Add(item.ptAnchorAF2);
                                            }
                                            else
                                            {
                                                listPointMidControl.Add(item.ptAnchorAF1);
                                                listPointAF.Add(item.ptAnchorAF1);
                                            }
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(cellName2))
                                    {
                                        item.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P2");
                                        item.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P4");
                                        item.ptAnchorAF3 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P3");
                                        item.ptAnchorAF4 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P5");
                                        // The origin test is the same as for the first column;
                                        // only the projection choice is reversed.
                                        if (MathUtility.DoubleEqual(item.ptAnchorAF1.X, 0, 0.001) && MathUtility.DoubleEqual(item.ptAnchorAF1.Y, 0, 0.001) && MathUtility.DoubleEqual(item.ptAnchorAF1.Z, 0, 0.001))
                                        {
                                            item.ptFeedbackLine1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P0");
                                            item.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P1");
                                            listPointMidControl.Add((item.ptFeedbackLine1 + item.ptFeedbackLine2) * 0.5);
                                            listPointAF.Add(item.ptFeedbackLine1);
                                            listPointAF.Add(item.ptFeedbackLine2);
                                        }
                                        else
                                        {
                                            LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF1);
                                            LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(item.ptAnchorAF2);
                                            if (linearPoint1 != null && linearPoint2 != null)
                                            {
                                                if (linearPoint1.DistanceAlong < linearPoint2.DistanceAlong)
                                                {
                                                    listPointMidControl.Add(item.ptAnchorAF1);
                                                    listPointAF.Add(item.ptAnchorAF1);
                                                }
                                                else
                                                {
                                                    listPointMidControl.Add(item.ptAnchorAF2);
                                                    listPointAF.Add(item.ptAnchorAF2);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // A middle regular mast takes points only from the second
                                    // cell: the P0/P1 midpoint is the control point, and P0 and P1
                                    // are vertices. No point comes from the AdditionalLine1Type
                                    // cell for middle columns.
                                    if (!string.IsNullOrEmpty(cellName2))
                                    {
                                        item.ptFeedbackLine1 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P0");
                                        item.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, cellName2, "P1");
                                        listPointMidControl.Add((item.ptFeedbackLine1 + item.ptFeedbackLine2) * 0.5);
                                        listPointAF.Add(item.ptFeedbackLine1);
                                        listPointAF.Add(item.ptFeedbackLine2);
                                    }
                                }
                            }
                            else
                            {
                                if (i == 0)
                                {
                                    // Tunnel column points are read from the placed cell through
                                    // the overload that takes no nested cell name.
                                    DPoint3d ptAF11 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P0");
                                    DPoint3d ptAF12 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P2");
                                    LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptAF11);
                                    LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptAF12);
                                    if (linearPoint1 != null && linearPoint2 != null)
                                    {
                                        // P0 and P2 are projected, and the one with the smaller
                                        // absolute Offset, nearer the alignment in plan, picks the
                                        // pair P0 with P1 or P2 with P3. Offsets of -1.8 and 2.4
                                        // pick P0; equal offsets pick P2.
                                        if (Math.Abs(linearPoint1.Offset) < Math.Abs(linearPoint2.Offset))
                                        {
                                            item.ptFeedbackLine1 = ptAF11;
                                            item.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P1");
                                            // The pair's midpoint is stored as a control point,
                                            // and only the second point of the pair joins the PW
                                            // wire.
                                            listPointControl.Add((item.ptFeedbackLine1 + item.ptFeedbackLine2) * 0.5);
                                            listPointPW.Add(item.ptFeedbackLine2);
                                        }
                                        else
                                        {
                                            item.ptFeedbackLine1 = ptAF12;
                                            item.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P3");
                                            listPointControl.Add((item.ptFeedbackLine1 + item.ptFeedbackLine2) * 0.5);
                                            listPointPW.Add(item.ptFeedbackLine2);
                                        }
                                    }
                                }
                                else if (i == lineInfos.Count - 1)
                                {
                                    // The last tunnel column applies the same nearer-point test as
                                    // the first.
                                    DPoint3d ptAF11 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P0");
                                    DPoint3d ptAF12 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P2");
                                    LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptAF11);
                                    LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptAF12);
                                    if (linearPoint1 != null && linearPoint2 != null)
                                    {
                                        if (Math.Abs(linearPoint1.Offset) < Math.Abs(linearPoint2.Offset))
                                        {
                                            item.ptFeedbackLine1 = ptAF11;
                                            item.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P1");
                                            listPointControl.Add((item.ptFeedbackLine1 + item.ptFeedbackLine2) * 0.5);
                                            listPointPW.Add(item.ptFeedbackLine2);
                                        }
                                        else
                                        {
                                            item.ptFeedbackLine1 = ptAF12;
                                            item.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P3");
                                            listPointControl.Add((item.ptFeedbackLine1 + item.ptFeedbackLine2) * 0.5);
                                            listPointPW.Add(item.ptFeedbackLine2);
                                        }
                                    }
                                }
                                else
                                {
                                    // A middle tunnel column compares P0 with P5 instead; the
                                    // nearer one selects the triple P0, P1, P2 or P5, P4, P3.
                                    DPoint3d ptAF11 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P0");
                                    DPoint3d ptAF12 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P5");
                                    LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptAF11);
                                    LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptAF12);
                                    if (linearPoint1 != null && linearPoint2 != null)
                                    {
                                        if (Math.Abs(linearPoint1.Offset) < Math.Abs(linearPoint2.Offset))
                                        {
                                            item.ptFeedbackLine1 = ptAF11;
                                            item.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P2");
                                            // For an intermediate column, the point between the pair
                                            // goes into listPointControl, and into the PW wire
                                            // between the two feedback points.
                                            listPointControl.Add(MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P1"));
                                            listPointPW.Add(item.ptFeedbackLine1);
                                            listPointPW.Add(listPointControl[listPointControl.Count - 1]);
                                            listPointPW.Add(item.ptFeedbackLine2);
                                        }
                                        else
                                        {
                                            item.ptFeedbackLine1 = ptAF12;
                                            item.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P3");
                                            // In this mirrored case P5 and P3 are the ends and P4
                                            // is the middle point, so the wire runs P5, P4, P3.
                                            listPointControl.Add(MSUtil.GetBasePointOfCellByCellName(cellHeaderElement, "P4"));
                                            listPointPW.Add(item.ptFeedbackLine1);
                                            listPointPW.Add(listPointControl[listPointControl.Count - 1]);
                                            listPointPW.Add(item.ptFeedbackLine2);
                                        }
                                    }
                                }
                            }
                        }
                        KSJProgressBar.UpdateProgressBar(i, item.ColumnCode);
                    }

                    //插入索力点
                    int insertPointNum = 6;
                    DPoint3d startPoint0;
                    DPoint3d endPoint0;
                    // Sag points are inserted only along listPointMidControl, whose order is the
                    // column order by distance with up to two points from each end column; unlike
                    // part one it is not sorted by Z first.
                    for (int i = 0; i < listPointMidControl.Count - 1; i++)
                    {
                        startPoint0 = listPointMidControl[i];
                        endPoint0 = listPointMidControl[i + 1];

                        var distance = startPoint0.Distance(endPoint0);
                        // For example, a 45 m span gives steps of 7.5 m. Six points are placed,
                        // the last on the end control point, except on the last span, whose end
                        // anchor point is in the wire already.
                        var deltaDis = distance / insertPointNum;
                        var vector = endPoint0 - startPoint0;
                        vector.NormalizeInPlace();

                        for (int n = 1; n <= insertPointNum; n++)
                        {
                            if (n == insertPointNum && i == listPointMidControl.Count - 2) break;
                            //根据弧垂表，算出z
                            DPoint3d insertPoint = DPoint3d.Add(startPoint0, vector, n * deltaDis);//插入的点
                            insertPoint.Z = startPoint0.Z;
                            // Each inserted point again takes startPoint0's Z minus the value
                            // GetCableInfos returns, here for LineType.Feedback, and joins
                            // listPointAF.
                            var sag = GetCableInfos(n * deltaDis, distance, startPoint0.Z, endPoint0.Z, LineType.Feedback);
                            insertPoint.Z -= sag;
                            listPointAF.Add(insertPoint);
                        }
                    }
                    // listPointAF, cell points and inserted points together, is sorted by
                    // ascending Z before the alignment is built.
                    listPointAF.Sort((x, y) => x.Z.CompareTo(y.Z));

                    if (listPointAF.Count > 0)
                    {
                        // The feedback wire and the PW wire are built one after the other with the
                        // same alignment, corridor, template and drop steps; either is skipped
                        // when its list is empty.
                        LinearEntity2dInPlan alignment2 = AlignmentUtil.CreateAlignmentByPointsAndElements(objectSpace, geometricModel, listPointAF, "ocl", "Alignment\\Geom_Baseline");
                        objectSpace.StartTransientMode();

                        Corridor cableCorridor = CorridorTools.NewCorridor(alignment2, alignment2.Name, objectSpace, geometricModel);
                        objectSpace.PersistChanges(cableCorridor);
                        string filePathCable = Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
                        CorridorTools.AddCorridorDrop(cableCorridor, filePathCable, "承力索", 0, alignment2.PlanGeometry.Length, 20, objectSpace, geometricModel);
                        objectSpace.PersistTransients();

                        foreach (var item in cableCorridor.GetGeometricEntitiesForExport())
                        {
                            if (item is MeshSurfaceEntity)
                            {
                                Element element = KSJPresentationEnabler.GetElementByObjectKey(objectSpace.GetObjectKey(item));
                                if (element != null)
                                {
                                    element.AddToModel();
                                    // The second wire's elements get no ID, only the section code,
                                    // classification and the type name of the section's first
                                    // record.
                                    KSJItemType iType = new OCLProjectInfosItemType(element) { ColumnCode = sectionCode, Classification = "导线", Name = AdditionalLineModelTwos.Find(c => c.AnchorSectionCode == sectionCode).AdditionallineType };
                                    iType.Attach();
                                }
                            }
                        }

                        KSJDomainModelManager.DeleteKSJObject(objectSpace, cableCorridor);
                        KSJDomainModelManager.DeleteKSJObject(objectSpace, alignment2);
                    }

                    // listPointPW gets no inserted sag points; it holds only the points read from
                    // tunnel column cells, ordered here by ascending Z.
                    listPointPW.Sort((x, y) => x.Z.CompareTo(y.Z));

                    if (listPointPW.Count > 0)
                    {
                        LinearEntity2dInPlan alignment2 = AlignmentUtil.CreateAlignmentByPointsAndElements(objectSpace, geometricModel, listPointPW, "ocl", "Alignment\\Geom_Baseline");
                        objectSpace.StartTransientMode();

                        Corridor cableCorridor = CorridorTools.NewCorridor(alignment2, alignment2.Name, objectSpace, geometricModel);
                        objectSpace.PersistChanges(cableCorridor);
                        string filePathCable = Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
                        CorridorTools.AddCorridorDrop(cableCorridor, filePathCable, "承力索", 0, alignment2.PlanGeometry.Length, 20, objectSpace, geometricModel);
                        objectSpace.PersistTransients();

                        foreach (var item in cableCorridor.GetGeometricEntitiesForExport())
                        {
                            if (item is MeshSurfaceEntity)
                            {
                                Element element = KSJPresentationEnabler.GetElementByObjectKey(objectSpace.GetObjectKey(item));
                                if (element != null)
                                {
                                    element.AddToModel();
                                    // Find cannot return null here, as sectionCode was collected
                                    // from AdditionalLineModelTwos.
                                    KSJItemType iType = new OCLProjectInfosItemType(element) { ColumnCode = sectionCode, Classification = "导线", Name = AdditionalLineModelTwos.Find(c => c.AnchorSectionCode == sectionCode).AdditionallineType };
                                    iType.Attach();
                                }
                            }
                        }

                        KSJDomainModelManager.DeleteKSJObject(objectSpace, cableCorridor);
                        KSJDomainModelManager.DeleteKSJObject(objectSpace, alignment2);
                    }
                }

                // One EndProgressBar closes the bars started for all second-kind sections.
                KSJProgressBar.EndProgressBar();
            }
        }
    }
}

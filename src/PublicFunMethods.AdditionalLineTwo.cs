/*
 * Builds the wire models for one anchor section from the cells already placed at its columns. Old
 * wires tagged with the section name are deleted first. Each column's cell then yields connection
 * points, which go into one of two chains: a feeder chain with sag points added between columns,
 * or a second chain that is not densified. Each chain becomes a temporary alignment and corridor
 * that sweeps a template cross-section along it. Only the corridor's mesh elements are kept,
 * tagged with the section name so a later run can find and replace them, and GetCableInfos
 * supplies the sag.
 */
using System;
using System.Collections.Generic;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.ItemType;
using KSJ.PublicFunc.Util;
using KSJ.SDK.CivilCorridor;
using KSJ.SDK.CivilNet;
using KSJ.SDK.DomainModel;
using KSJ.SDK.MstnNet;
using KSJ.SDK.PlatformNET.ItemType;
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.Objects;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;

namespace milavan.BIMDesign.OCL
{
    public partial class PublicFunMethods
    {
        public static void CreateAdditionalLineTwo(IObjectSpace objectSpace, GeometricModel geometricModel, LinearEntity2dInPlan alignment, List<OCLProjectInfosItemType> oclProjectInfosItems, List<milavan.BIMDesign.Model.OCLAdditionalLineModelTwo> placeModels, string anchorName, bool bStation = false)
        {

            // Wires already generated for this anchor section carry the section name as
            // ColumnCode. They are deleted first so a rerun replaces them instead of adding
            // duplicates; the masts' cells, read below, stay.
            foreach (OCLProjectInfosItemType item in oclProjectInfosItems)
            {
                // An item is removed only when both the section name and the "导线" classification
                // match, so mast and bracket cells filed under column codes are untouched.
                if (item.ColumnCode == anchorName && item.Classification == "导线")
                {
                    item.ItemTypeElement.DeleteFromModel();
                }
            }

            // Point chain for the second wire type; these points go straight to the alignment with
            // no sag points between them.
            var lstDgnPoints = new List<DPoint3d>();
            var archorPoints2 = new List<DPoint3d>();
            // Final point chain for the feeder wire: the chosen cell points plus the sag points
            // added after the loop.
            var lstArchorPoints1 = new List<DPoint3d>();

            // One support point per feeder column; consecutive entries become the span ends that
            // the densification loop divides.
            List<DPoint3d> archorPoints1 = new List<DPoint3d>();

            var allInfo = new List<AdditionalLineInfo>();

            // The order of placeModels is kept, and the position k in it decides whether a column
            // is treated as the first, last or a middle column.
            var myEntitys = placeModels.FindAll(x => x.AnchorSectionCode == anchorName);
            foreach (var entity in myEntitys)
            {
                AdditionalLineInfo info = new AdditionalLineInfo();
                info.ColumnCode = entity.ColumnCode;
                allInfo.Add(info);
            }
            // The bar runs from 0 to the column count and is advanced once per column with that
            // column's code.
            KSJProgressBar.StartProgressBar(String.Format("正在创建锚段{0}附加导线2……", anchorName), 0, allInfo.Count);
            for (int k = 0; k < allInfo.Count; k++)
            {
                AdditionalLineInfo info = allInfo[k];
                // Collects every item filed under this column; the as cast turns any
                // non-shared-cell element into a null entry.
                var list = new List<SharedCellElement>();
                foreach (var item1 in oclProjectInfosItems)
                {
                    if (item1.ColumnCode == info.ColumnCode)
                    {
                        list.Add(item1.ItemTypeElement as SharedCellElement);
                    }
                }
                if (list.Count > 0)
                {
                    // The column is looked up as a mast model first, then as a tunnel model, then
                    // as a hardbeam model; a lookup counts as found when the returned ColumnCode
                    // equals the requested one.
                    milavan.BIMDesign.Model.MastAndBracketModel mastAndBracketModel = new milavan.BIMDesign.Model.MastAndBracketModel(UI.ProjectManager.Instance.ActiveRailPointCode, info.ColumnCode);
                    milavan.BIMDesign.Model.TunnelMastAndBracketModel model = new milavan.BIMDesign.Model.TunnelMastAndBracketModel();
                    milavan.BIMDesign.Model.HardbeamMastAndBracketModel hardbeamModel = new milavan.BIMDesign.Model.HardbeamMastAndBracketModel();
                    string filePath = string.Empty;
                    if (mastAndBracketModel.ColumnCode != info.ColumnCode)
                    {
                        model = new milavan.BIMDesign.Model.TunnelMastAndBracketModel(UI.ProjectManager.Instance.ActiveRailPointCode, info.ColumnCode);
                        if (model.ColumnCode != info.ColumnCode)
                        {
                            hardbeamModel = new milavan.BIMDesign.Model.HardbeamMastAndBracketModel(UI.ProjectManager.Instance.ActiveRailPointCode, info.ColumnCode);
                            // The hardbeam branch takes its template name from
                            // AdditionalLine1Type, while the other two branches use
                            // AdditionalLine2Type.
                            filePath = Core.EBDSystem.Instance.DgnlibTempaltePath + "\\" + hardbeamModel.AdditionalLine1Type;
                        }
                        else
                        {
                            filePath = Core.EBDSystem.Instance.DgnlibTempaltePath + "\\" + model.AdditionalLine2Type;
                        }
                    }
                    else
                    {
                        filePath = Core.EBDSystem.Instance.DgnlibTempaltePath + "\\" + mastAndBracketModel.AdditionalLine2Type;
                    }

                    string strAdditionalLine2Name = string.Empty;
                    // Only the file name is kept, because cells are matched by CellName; an empty
                    // type name leaves filePath ending in a separator, so the name is empty.
                    strAdditionalLine2Name = System.IO.Path.GetFileName(filePath);

                    // A mast or hardbeam match sends the column to the feeder chain; a tunnel
                    // match, or no match at all, sends it to the second chain.
                    if (mastAndBracketModel.ColumnCode == info.ColumnCode || hardbeamModel.ColumnCode == info.ColumnCode)
                    {
                        //创建馈线
                        if (k == 0)
                        {
                            //创建第一个馈线

                            if (!string.IsNullOrEmpty(strAdditionalLine2Name))
                            {
                                // Find returns the first cell with that name, or null when none of
                                // the column's cells has it.
                                Element element = list.Find(x => x.CellName == strAdditionalLine2Name);

                                // P2, P4, P3 and P5 are stored on the info, but only P2 and P4
                                // decide which anchor point is used below.
                                info.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(element, "P2");
                                info.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(element, "P4");
                                info.ptAnchorAF3 = MSUtil.GetBasePointOfCellByCellName(element, "P3");
                                info.ptAnchorAF4 = MSUtil.GetBasePointOfCellByCellName(element, "P5");

                                // A P2 point at the origin, within 0.001 on every axis, makes this
                                // end column fall back to the middle-column handling through P0
                                // and P1.
                                if (MathUtility.DoubleEqual(info.ptAnchorAF1.X, 0, 0.001) && MathUtility.DoubleEqual(info.ptAnchorAF1.Y, 0, 0.001) && MathUtility.DoubleEqual(info.ptAnchorAF1.Z, 0, 0.001))
                                {
                                    info.ptFeedbackLine1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                                    info.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(element, "P1");

                                    // The span end is the midpoint of the two points, e.g. P0 (0,
                                    // 0, 8) and P1 (2, 0, 8) give (1, 0, 8).
                                    archorPoints1.Add((info.ptFeedbackLine1 + info.ptFeedbackLine2) * 0.5);

                                    lstArchorPoints1.Add(info.ptFeedbackLine1);
                                    lstArchorPoints1.Add(info.ptFeedbackLine2);
                                }
                                else
                                {
                                    // Both candidates are projected onto the alignment to compare
                                    // their stations; if either projection is null, the column
                                    // adds no point.
                                    LinearPoint linearPointAF1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(info.ptAnchorAF1);
                                    LinearPoint linearPointAF2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(info.ptAnchorAF2);

                                    if (linearPointAF1 != null && linearPointAF2 != null)
                                    {
                                        // The first column keeps whichever of P2 and P4 lies
                                        // further along the alignment.
                                        if (linearPointAF1.DistanceAlong > linearPointAF2.DistanceAlong)
                                        {
                                            archorPoints1.Add(info.ptAnchorAF1);

                                            lstArchorPoints1.Add(info.ptAnchorAF1);
                                        }
                                        else
                                        {
                                            archorPoints1.Add(info.ptAnchorAF2);

                                            lstArchorPoints1.Add(info.ptAnchorAF2);
                                        }
                                    }
                                }
                            }


                        }
                        else if (k == allInfo.Count - 1)
                        {
                            //创建最后一个馈线
                            if (!string.IsNullOrEmpty(strAdditionalLine2Name))
                            {
                                Element element = list.Find(x => x.CellName == strAdditionalLine2Name);

                                info.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(element, "P2");
                                info.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(element, "P4");
                                info.ptAnchorAF3 = MSUtil.GetBasePointOfCellByCellName(element, "P3");
                                info.ptAnchorAF4 = MSUtil.GetBasePointOfCellByCellName(element, "P5");

                                if (MathUtility.DoubleEqual(info.ptAnchorAF1.X, 0, 0.001) && MathUtility.DoubleEqual(info.ptAnchorAF1.Y, 0, 0.001) && MathUtility.DoubleEqual(info.ptAnchorAF1.Z, 0, 0.001))
                                {
                                    info.ptFeedbackLine1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                                    info.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(element, "P1");

                                    archorPoints1.Add((info.ptFeedbackLine1 + info.ptFeedbackLine2) * 0.5);

                                    lstArchorPoints1.Add(info.ptFeedbackLine1);
                                    lstArchorPoints1.Add(info.ptFeedbackLine2);
                                }
                                else
                                {
                                    LinearPoint linearPointAF1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(info.ptAnchorAF1);
                                    LinearPoint linearPointAF2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(info.ptAnchorAF2);

                                    if (linearPointAF1 != null && linearPointAF2 != null)
                                    {
                                        // The last column mirrors the first: it keeps whichever of
                                        // P2 and P4 has the smaller station.
                                        if (linearPointAF1.DistanceAlong < linearPointAF2.DistanceAlong)
                                        {
                                            archorPoints1.Add(info.ptAnchorAF1);

                                            lstArchorPoints1.Add(info.ptAnchorAF1);
                                        }
                                        else
                                        {
                                            archorPoints1.Add(info.ptAnchorAF2);

                                            lstArchorPoints1.Add(info.ptAnchorAF2);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (!string.IsNullOrEmpty(strAdditionalLine2Name))
                            {
                                Element element = list.Find(x => x.CellName == strAdditionalLine2Name);

                                // A middle column adds one midpoint as a span end and both its
                                // points to the chain, so the wire passes through both.
                                info.ptFeedbackLine1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                                info.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(element, "P1");

                                archorPoints1.Add((info.ptFeedbackLine1 + info.ptFeedbackLine2) * 0.5);

                                lstArchorPoints1.Add(info.ptFeedbackLine1);
                                lstArchorPoints1.Add(info.ptFeedbackLine2);

                            }
                        }
                    }
                    else
                    {
                        //创建附加导线2
                        Element element = list.Find(x => x.CellName == strAdditionalLine2Name);

                        // The cell is looked up even when the name is empty; a null element then
                        // goes straight into the point reads.
                        if (k == 0)
                        {
                            //创建第一个附加导线
                            DPoint3d ptFirstFeedback1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                            DPoint3d ptFirstFeedback2 = MSUtil.GetBasePointOfCellByCellName(element, "P2");

                            LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptFirstFeedback1);
                            LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptFirstFeedback2);

                            if (linearPoint1 != null && linearPoint2 != null)
                            {
                                // The side whose first point has the smaller absolute offset from
                                // the alignment wins: P0 pairs with P1, P2 pairs with P3.
                                if (Math.Abs(linearPoint1.Offset) < Math.Abs(linearPoint2.Offset))
                                {
                                    info.ptFeedbackLine1 = ptFirstFeedback1;
                                    info.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(element, "P1");

                                    archorPoints2.Add((info.ptFeedbackLine1 + info.ptFeedbackLine2) * 0.5);
                                    // Only the second point of the chosen pair enters the chain.
                                    lstDgnPoints.Add(info.ptFeedbackLine2);
                                }
                                else
                                {
                                    info.ptFeedbackLine1 = ptFirstFeedback2;
                                    info.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(element, "P3");

                                    archorPoints2.Add((info.ptFeedbackLine1 + info.ptFeedbackLine2) * 0.5);
                                    lstDgnPoints.Add(info.ptFeedbackLine2);
                                }
                            }
                        }
                        else if (k == allInfo.Count - 1)
                        {
                            //创建最后一个附加导线
                            DPoint3d ptLastFeedback1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                            DPoint3d ptLastFeedback2 = MSUtil.GetBasePointOfCellByCellName(element, "P2");

                            LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptLastFeedback1);
                            LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptLastFeedback2);

                            if (linearPoint1 != null && linearPoint2 != null)
                            {
                                // Same side choice as for the first column: the pair nearer the
                                // alignment, measured by absolute offset, is used.
                                if (Math.Abs(linearPoint1.Offset) < Math.Abs(linearPoint2.Offset))
                                {
                                    info.ptFeedbackLine1 = ptLastFeedback1;
                                    info.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(element, "P1");

                                    archorPoints2.Add((info.ptFeedbackLine1 + info.ptFeedbackLine2) * 0.5);
                                    lstDgnPoints.Add(info.ptFeedbackLine2);
                                }
                                else
                                {
                                    info.ptFeedbackLine1 = ptLastFeedback2;
                                    info.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(element, "P3");
                                    archorPoints2.Add((info.ptFeedbackLine1 + info.ptFeedbackLine2) * 0.5);
                                    lstDgnPoints.Add(info.ptFeedbackLine2);
                                }
                            }
                        }
                        else
                        {
                            //创建2+n+2个附加导线
                            DPoint3d ptFirstFeedback1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                            DPoint3d ptLastFeedback1 = MSUtil.GetBasePointOfCellByCellName(element, "P5");

                            LinearPoint linearPoint1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptFirstFeedback1);
                            LinearPoint linearPoint2 = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptLastFeedback1);

                            if (linearPoint1 != null && linearPoint2 != null)
                            {
                                if (Math.Abs(linearPoint1.Offset) < Math.Abs(linearPoint2.Offset))
                                {
                                    info.ptFeedbackLine1 = ptFirstFeedback1;
                                    info.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(element, "P2");
                                    archorPoints2.Add(MSUtil.GetBasePointOfCellByCellName(element, "P1"));
                                    lstDgnPoints.Add(info.ptFeedbackLine1);
                                    // The middle point just added to archorPoints2 is read back
                                    // through its last index, so the chain gets the three points
                                    // in their cell order.
                                    lstDgnPoints.Add(archorPoints2[archorPoints2.Count - 1]);
                                    lstDgnPoints.Add(info.ptFeedbackLine2);
                                }
                                else
                                {
                                    info.ptFeedbackLine1 = ptLastFeedback1;
                                    info.ptFeedbackLine2 = MSUtil.GetBasePointOfCellByCellName(element, "P3");
                                    archorPoints2.Add(MSUtil.GetBasePointOfCellByCellName(element, "P4"));
                                    lstDgnPoints.Add(info.ptFeedbackLine1);
                                    lstDgnPoints.Add(archorPoints2[archorPoints2.Count - 1]);
                                    lstDgnPoints.Add(info.ptFeedbackLine2);
                                }
                            }
                        }

                    }
                }
                // Advanced for every column, including those with no matching cells.
                KSJProgressBar.UpdateProgressBar(k, info.ColumnCode);
            }

            // Spans are formed between neighbours in X order, not in column order or by station.
            archorPoints1.Sort((a, b) => a.X.CompareTo(b.X));

            //加密馈线
            int decompositionNumber = 6;
            for (int i = 0; i < archorPoints1.Count - 1; i++)
            {
                var point1 = archorPoints1[i];
                // Only the span start is tested; a span starting at the origin adds no sag points.
                if (MathUtility.DoubleEqual(point1.Distance(DPoint3d.Zero), 0, 0.001)) continue;
                var point2 = archorPoints1[i + 1];
                var distance = point1.Distance(point2);
                // Each span is cut into six equal steps along the straight 3D line from point1 to
                // point2.
                var step = distance / decompositionNumber;
                var vector = point2 - point1;
                vector.NormalizeInPlace();

                // j runs to decompositionNumber, so the last point falls on point2 itself, a middle
                // column's midpoint; the last span's point2 is an anchor point, in the wire
                // already. Six divisions of a 60 m span give points every 10 m.
                for (int j = 1; j <= decompositionNumber; j++)
                {
                    if (j == decompositionNumber && i == archorPoints1.Count - 2) break;
                    var newPoint = DPoint3d.Add(point1, vector, j * step);
                    // The height restarts from point1.Z, because GetCableInfos returns the total
                    // drop from the left support, slope included.
                    newPoint.Z = point1.Z;

                    // Example with the feeder constants m = 0.7 and n = 1000: a 60 m span with H1
                    // = 8 and H2 = 7 at x = 30 gives 0.315 sag plus 0.5 slope, so Z = 7.185.
                    var sag = GetCableInfos(j * step, distance, point1.Z, point2.Z, LineType.Feedback);
                    newPoint.Z -= sag;

                    lstArchorPoints1.Add(newPoint);
                }
            }

            // The cell points and the sag points are merged into one X-ordered chain before the
            // alignment is fitted through them.
            lstArchorPoints1.Sort((a, b) => a.X.CompareTo(b.X));

            if (lstArchorPoints1.Count > 0)
            {
                // Points only come from columns in myEntitys, so a non-empty chain means
                // myEntitys[0] below exists.
                LinearEntity2dInPlan alignment1 = AlignmentUtil.CreateAlignmentByPointsAndElements(objectSpace, geometricModel, lstArchorPoints1, "ocl", "Alignment\\Geom_Baseline");
                // The corridor is built in transient mode, and PersistTransients after the drop is
                // added commits it so that its exported geometry can be read.
                objectSpace.StartTransientMode();

                Corridor corridor = CorridorTools.NewCorridor(alignment1, alignment1.Name, objectSpace, geometricModel);

                objectSpace.PersistChanges(corridor);

                //加载默认承力索图元
                string strCellName = System.IO.Path.Combine(Core.EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
                // The cross-section template "line.itl" from the application templates folder is
                // dropped from station 0 to the alignment's full length, covering the whole chain.
                CorridorTools.AddCorridorDrop(corridor, strCellName, "承力索", 0,
                    alignment1.PlanGeometry.Length, 20, objectSpace, geometricModel);
                objectSpace.PersistTransients();

                // Only mesh surfaces are turned into model elements; other exported entities are
                // ignored.
                foreach (GeometricEntity ge in corridor.GetGeometricEntitiesForExport())
                {
                    if (ge is MeshSurfaceEntity)
                    {
                        Element meshElement = KSJPresentationEnabler.GetElementByObjectKey(objectSpace.GetObjectKey(ge));
                        if (meshElement != null)
                        {
                            meshElement.AddToModel();
                            // The section name is written as ColumnCode with the "导线"
                            // classification, the pair that the deletion loop at the top matches
                            // on the next run.
                            OCLProjectInfosItemType ackLinesProjectInfosItemType = new OCLProjectInfosItemType(meshElement)
                            {
                                ID = "FJDX1-HL-" + anchorName,
                                ColumnCode = anchorName,
                                Classification = "导线",
                                Name = myEntitys[0].AdditionallineType
                            };
                            ackLinesProjectInfosItemType.Attach();
                        }
                    }
                }
                // Only the corridor and alignment are removed here; the mesh elements were added
                // to the model above.
                KSJDomainModelManager.DeleteKSJObject(objectSpace, corridor);
                KSJDomainModelManager.DeleteKSJObject(objectSpace, alignment1);
            }

            // The second chain is sorted by X like the feeder chain, but no sag points are added.
            lstDgnPoints.Sort((a, b) => a.X.CompareTo(b.X));
            if (lstDgnPoints.Count > 0)
            {
                LinearEntity2dInPlan alignment2 = AlignmentUtil.CreateAlignmentByPointsAndElements(objectSpace, geometricModel, lstDgnPoints, "ocl", "Alignment\\Geom_Baseline");
                objectSpace.StartTransientMode();
                Corridor corridor = CorridorTools.NewCorridor(alignment2, alignment2.Name, objectSpace, geometricModel);

                objectSpace.PersistChanges(corridor);

                //加载默认承力索图元
                string strCellName = System.IO.Path.Combine(Core.EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
                CorridorTools.AddCorridorDrop(corridor, strCellName, "承力索", 0,
                    alignment2.PlanGeometry.Length, 20, objectSpace, geometricModel);
                objectSpace.PersistTransients();

                foreach (GeometricEntity ge in corridor.GetGeometricEntitiesForExport())
                {
                    if (ge is MeshSurfaceEntity)
                    {
                        Element meshElement = KSJPresentationEnabler.GetElementByObjectKey(objectSpace.GetObjectKey(ge));
                        if (meshElement != null)
                        {
                            meshElement.AddToModel();
                            // Unlike the feeder wire, this wire gets no ID; it still carries the
                            // section name and classification that the deletion loop matches.
                            OCLProjectInfosItemType ackLinesProjectInfosItemType = new OCLProjectInfosItemType(meshElement)
                            {
                                ColumnCode = anchorName,
                                Classification = "导线",
                                Name = myEntitys[0].AdditionallineType
                            };
                            ackLinesProjectInfosItemType.Attach();
                        }
                    }
                }
                KSJDomainModelManager.DeleteKSJObject(objectSpace, corridor);
                KSJDomainModelManager.DeleteKSJObject(objectSpace, alignment2);
            }
            // Closes the bar started before the column loop.
            KSJProgressBar.EndProgressBar();
        }

        /// <summary>
        /// 通过x求该点的高差
        /// </summary>
        /// <param name="x">计算点到跨距左侧的水平距离</param>
        /// <param name="L">跨距</param>
        /// <param name="H1">跨距左侧电杆的高度</param>
        /// <param name="H2">跨距右侧电杆的高度</param>
        /// <param name="lineType">线类型</param>
        /// <returns></returns>
        public static double GetCableInfos(double x, double L, double H1, double H2, LineType lineType)
        {
            // These defaults equal the Carrier constants and apply to any line type not listed
            // below.
            double m = 2.4;
            double n = 2000;

            switch (lineType)
            {
                case LineType.Carrier:
                    m = 2.4;
                    n = 2000;
                    break;
                case LineType.AF:
                    m = 1.2;
                    n = 1200;
                    break;
                case LineType.PW:
                    m = 0.5;
                    n = 1000;
                    break;
                case LineType.Feedback:
                    m = 0.7;
                    n = 1000;
                    break;
                default:
                    break;
            }

            // The first term is a parabolic sag that is zero at both supports and largest at L/2,
            // namely m·L²/(8n); the second term is the linear drop from H1 to H2. For Carrier, L =
            // 50 and x = 25 give 2.4·25·25/4000 = 0.375.
            return m * x * (L - x) / (2 * n) + (H1 - H2) * x / L;

        }

        /// <summary>
        /// Wraps the element in the project-info item type with the given ID, column,
        /// classification, name and station; the station defaults to an empty string.
        /// </summary>
        public static void SetItemTypeToElement(Element element, string id, string columnCode, string strClassification, string strName, string station= "")
        {
            var item = new OCLProjectInfosItemType(element)
            {
                ID = id,
                ColumnCode = columnCode,
                Classification = strClassification,
                Name = strName,
                Station= station
            };

            // The field values take effect on the element only once Attach is called.
            item.Attach();
        }

    }
}

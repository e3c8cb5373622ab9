/*
 * Rebuilds the first additional wire of one anchor section as mesh elements. It deletes the
 * section's earlier wires, then walks the section's masts in placeModels order and reads
 * attachment points from each mast's additional-line cell. The first and last masts give one point
 * each, picked by where they project on the alignment. Between span ends it inserts sagged points,
 * and it sweeps a temporary alignment and corridor along the point chain. The resulting meshes are
 * added to the model and tagged with the section code; the temporary corridor and alignment are
 * then deleted.
 */
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.Model;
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
using System.Linq;

namespace milavan.BIMDesign.OCL
{
    public partial class PublicFunMethods
    {
        /// <summary>
        /// 添加附加线1
        /// </summary>
        /// <param name="objectSpace"></param>
        /// <param name="geometricModel"></param>
        /// <param name="alignment">中心线</param>
        /// <param name="oclProjectInfosItems"></param>
        /// <param name="placeModels">布设模型集合</param>
        /// <param name="anchorName">锚段名称</param>
        /// <param name="bStation">定位柱附加线代号对应的设备编码是否编码到车站 默认false不编入车站</param>
        public static void CreateAdditionalLineOne(IObjectSpace objectSpace, GeometricModel geometricModel, LinearEntity2dInPlan alignment, List<OCLProjectInfosItemType> oclProjectInfosItems, List<OCLAdditionalLineModelOne> placeModels, string anchorName, bool bStation = false)
        {
            // The section's old wires (tagged with its code) are removed first; the masts' cells,
            // which the same list gives below, stay even where a mast's code is the section's.
            foreach (var item in oclProjectInfosItems)
            {
                // A wire drawn by an earlier run carries ColumnCode = anchorName and
                // Classification "导线" (set where the meshes are tagged below), so this test finds
                // it and a re-run replaces the wire rather than adding a second one.
                if (item.ColumnCode == anchorName && item.Classification == "导线")
                {
                    // Only the element leaves the model; its row stays in oclProjectInfosItems,
                    // which the mast lookup further down still scans.
                    item.ItemTypeElement.DeleteFromModel();
                }
            }
            // This deletion happens before the check, so for a section code with neither marker
            // the old wire is removed and nothing new is drawn.
            if (anchorName.Contains("PW") || anchorName.Contains("AF"))
            {
                // bAF selects which lists are filled and which branch draws the wire; a code
                // containing both "PW" and "AF" is drawn as PW, because the PW test runs last and
                // clears the flag.
                bool bAF = true;
                if (anchorName.Contains("PW"))
                {
                    bAF = false;
                }

                #region 创建附加1

                #region 奇数个定位柱 奇数个定位器 奇数跨
                //附加线的名称 取第一根PW或AF锚段所有的附加线名称
                int recordCount = 0;
                // Caption for the progress bar, which is opened once the section's mast count is
                // known.
                string str_FJX1Bar = string.Format("正在创建锚段{0}附加导线1……", anchorName);
                // lsAllAF and lsAllPW hold one span end per mast and drive the sag interpolation;
                // lsAF and lsPW collect every point of the final chain, which is the span ends
                // plus extra mast points and the inserted points.
                List<DPoint3d> lsAF = new List<DPoint3d>();//AF的点
                List<DPoint3d> lsAllAF = new List<DPoint3d>();//所有AF的匀点点
                List<DPoint3d> lsPW = new List<DPoint3d>();//PW的点
                List<DPoint3d> lsAllPW = new List<DPoint3d>();//所有PW的匀点点
                // One entry per matching placeModels row, in the same order, so index 0 is treated
                // as the first mast and the last index as the last mast.
                List<AdditionalLineInfo> lineInfos = new List<AdditionalLineInfo>();//装置集合
                // The section's rows (matched on the section code, as CreateAdditionalLineTwo
                // does; matching the column code found none). placeModels order decides which
                // mast is first and which is last.
                foreach (var item in placeModels.FindAll(r => r.AnchorSectionCode == anchorName))
                {
                    recordCount++;
                    // Only the mast code is filled here; the point fields are set in the next
                    // loop, and which fields are set depends on the mast's position in the list.
                    AdditionalLineInfo info = new AdditionalLineInfo();
                    info.ColumnCode = item.ColumnCode;
                    lineInfos.Add(info);
                }
                // The bar ranges from 0 to the number of masts in the section.
                KSJProgressBar.StartProgressBar(str_FJX1Bar, 0, lineInfos.Count);
                for (int i = 0; i < lineInfos.Count; i++)
                {
                    AdditionalLineInfo newinfo = lineInfos[i];
                    // Gathers every project item registered under this mast's code; the
                    // additional-line cell is picked from this group by name further down.
                    List<SharedCellElement> lsElementGroup = new List<SharedCellElement>();
                    foreach (var item in oclProjectInfosItems)
                    {
                        if (item.ColumnCode == newinfo.ColumnCode)
                        {
                            lsElementGroup.Add((item.ItemTypeElement as SharedCellElement));
                        }
                    }
                    // A mast with no registered items adds no points and no span end, so the spans
                    // on either side of it merge into one.
                    if (lsElementGroup.Count > 0)
                    {
                        string strAdditionalLine1Name = string.Empty;
                        // The mast is looked up in three catalogues in turn: standard, then
                        // tunnel, then hardbeam. A catalogue counts as a match when the ColumnCode
                        // it returns equals the mast code.
                        MastAndBracketModel standardmodel = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, newinfo.ColumnCode);
                        TunnelMastAndBracketModel standardTunnelmodel = new TunnelMastAndBracketModel();
                        HardbeamMastAndBracketModel standardHardbeamModel = new HardbeamMastAndBracketModel();
                        string pathName = string.Empty;
                        if (standardmodel.ColumnCode != newinfo.ColumnCode)
                        {
                            standardTunnelmodel = new TunnelMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, newinfo.ColumnCode);
                            if (standardTunnelmodel.ColumnCode != newinfo.ColumnCode)
                            {
                                standardHardbeamModel = new HardbeamMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, newinfo.ColumnCode);
                                // If none of the three catalogues matches, the hardbeam type is
                                // used anyway to build the path.
                                pathName = EBDSystem.Instance.DgnlibTempaltePath + "\\" + standardHardbeamModel.AdditionalLine1Type;
                            }
                            else
                            {
                                pathName = EBDSystem.Instance.DgnlibTempaltePath + "\\" + standardTunnelmodel.AdditionalLine1Type;
                            }
                        }
                        else
                        {
                            pathName = EBDSystem.Instance.DgnlibTempaltePath + "\\" + standardmodel.AdditionalLine1Type;
                        }
                        //附加导线 仅支持一种类型
                        strAdditionalLine1Name = System.IO.Path.GetFileName(pathName);
                        // An empty AdditionalLine1Type leaves a path ending in a separator, and
                        // Path.GetFileName returns an empty string for it, so the mast is skipped.
                        if (strAdditionalLine1Name != string.Empty)
                        {
                            // Takes the first cell in the mast's group whose name equals the
                            // template file name.
                            Element element = lsElementGroup.Find(r => r.Name == strAdditionalLine1Name);
                            //第一基定位柱的AF和PW需要特殊取点 否则计算出来的距离是异常的
                            if (i == 0)
                            {
                                // Standard and hardbeam masts use one layout, with AF points on
                                // child cells P2–P5 and PW points on P0/P1. The else branch covers
                                // masts matched by neither of them, which includes masts found
                                // only in the tunnel catalogue, and there P0/P1 are read as AF
                                // points.
                                if (standardmodel.ColumnCode == newinfo.ColumnCode || standardHardbeamModel.ColumnCode == newinfo.ColumnCode)
                                {
                                    if (bAF)
                                    {
                                        // P4 and P5 are stored on the info, but only P2 and P3 are
                                        // compared to pick the end point.
                                        newinfo.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(element, "P2");
                                        newinfo.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(element, "P3");
                                        newinfo.ptAnchorAF3 = MSUtil.GetBasePointOfCellByCellName(element, "P4");
                                        newinfo.ptAnchorAF4 = MSUtil.GetBasePointOfCellByCellName(element, "P5");
                                        // Both candidates are projected onto the centre-line. If
                                        // either projection is null, this mast adds nothing, and
                                        // the chain then starts at the next mast that gives
                                        // points.
                                        LinearPoint lpAFOne = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorAF1);
                                        LinearPoint lpAFTwo = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorAF2);
                                        if (lpAFOne != null && lpAFTwo != null)
                                        {
                                            // The first mast keeps the candidate lying further
                                            // along the alignment. Example: P2 at 105.2 and P3 at
                                            // 104.8 along the line gives P2.
                                            if (lpAFOne.DistanceAlong > lpAFTwo.DistanceAlong)
                                            {
                                                lsAllAF.Add(newinfo.ptAnchorAF1);
                                                lsAF.Add(newinfo.ptAnchorAF1);
                                            }
                                            else
                                            {
                                                lsAllAF.Add(newinfo.ptAnchorAF2);
                                                lsAF.Add(newinfo.ptAnchorAF2);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //第一基加终点 第一基在PW的时候才是取第一章的点
                                        newinfo.ptAnchorPW1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                                        newinfo.ptAnchorPW2 = MSUtil.GetBasePointOfCellByCellName(element, "P1");
                                        // The PW end uses the same projection and larger-distance
                                        // rule on P0/P1.
                                        LinearPoint lpPWOne = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorPW1);
                                        LinearPoint lpPWTwo = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorPW2);
                                        if (lpPWOne != null && lpPWTwo != null)
                                        {
                                            if (lpPWOne.DistanceAlong > lpPWTwo.DistanceAlong)
                                            {
                                                lsAllPW.Add(newinfo.ptAnchorPW1);
                                                lsPW.Add(newinfo.ptAnchorPW1);
                                            }
                                            else
                                            {
                                                lsAllPW.Add(newinfo.ptAnchorPW2);
                                                lsPW.Add(newinfo.ptAnchorPW2);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // For the else-branch layout the first mast's P0/P1 go into
                                    // the AF fields and AF lists, whatever bAF is.
                                    newinfo.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                                    newinfo.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(element, "P1");
                                    LinearPoint lpAFOne = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorAF1);
                                    LinearPoint lpAFTwo = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorAF2);
                                    if (lpAFOne != null && lpAFTwo != null)
                                    {
                                        // The rule is the same as for standard masts: the point
                                        // further along the alignment is kept.
                                        if (lpAFOne.DistanceAlong > lpAFTwo.DistanceAlong)
                                        {
                                            lsAllAF.Add(newinfo.ptAnchorAF1);
                                            lsAF.Add(newinfo.ptAnchorAF1);
                                        }
                                        else
                                        {
                                            lsAllAF.Add(newinfo.ptAnchorAF2);
                                            lsAF.Add(newinfo.ptAnchorAF2);
                                        }
                                    }
                                }
                            }
                            else if (i == lineInfos.Count - 1)
                            {
                                //附加导线的起始点和结束点 需要另外走
                                if (standardmodel.ColumnCode == newinfo.ColumnCode || standardHardbeamModel.ColumnCode == newinfo.ColumnCode)
                                {
                                    // The last mast mirrors the first and keeps the candidate with
                                    // the smaller DistanceAlong. Example: P2 at 520.3 and P3 at
                                    // 520.7 gives P2.
                                    if (bAF)
                                    {
                                        newinfo.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(element, "P2");
                                        newinfo.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(element, "P3");
                                        newinfo.ptAnchorAF3 = MSUtil.GetBasePointOfCellByCellName(element, "P4");
                                        newinfo.ptAnchorAF4 = MSUtil.GetBasePointOfCellByCellName(element, "P5");
                                        LinearPoint lpAFOne = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorAF1);
                                        LinearPoint lpAFTwo = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorAF2);
                                        if (lpAFOne != null && lpAFTwo != null)
                                        {
                                            if (lpAFOne.DistanceAlong < lpAFTwo.DistanceAlong)
                                            {
                                                lsAllAF.Add(newinfo.ptAnchorAF1);
                                                lsAF.Add(newinfo.ptAnchorAF1);
                                            }
                                            else
                                            {
                                                lsAllAF.Add(newinfo.ptAnchorAF2);
                                                lsAF.Add(newinfo.ptAnchorAF2);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        newinfo.ptAnchorPW1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                                        newinfo.ptAnchorPW2 = MSUtil.GetBasePointOfCellByCellName(element, "P1");
                                        LinearPoint lpPWOne = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorPW1);
                                        LinearPoint lpPWTwo = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorPW2);
                                        if (lpPWOne != null && lpPWTwo != null)
                                        {
                                            // The PW end of the last mast follows the same
                                            // smaller-distance rule on P0/P1.
                                            if (lpPWOne.DistanceAlong < lpPWTwo.DistanceAlong)
                                            {
                                                lsAllPW.Add(newinfo.ptAnchorPW1);
                                                lsPW.Add(newinfo.ptAnchorPW1);
                                            }
                                            else
                                            {
                                                lsAllPW.Add(newinfo.ptAnchorPW2);
                                                lsPW.Add(newinfo.ptAnchorPW2);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // The else-branch last mast reads P0/P1 as AF points, just as
                                    // the else-branch first mast does.
                                    newinfo.ptAnchorAF1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                                    newinfo.ptAnchorAF2 = MSUtil.GetBasePointOfCellByCellName(element, "P1");
                                    //该锚段最后一个定位柱的AF最后取，解决AB侧僵绳穿坏问题。
                                    LinearPoint lpAFOne = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorAF1);
                                    LinearPoint lpAFTwo = alignment.PlanGeometry.ProjectPointOnPerpendicular(newinfo.ptAnchorAF2);
                                    if (lpAFOne != null && lpAFTwo != null)
                                    {
                                        // The comparison is written the other way round, but the
                                        // result is the same as above: the point with the smaller
                                        // DistanceAlong is added.
                                        if (lpAFOne.DistanceAlong > lpAFTwo.DistanceAlong)
                                        {
                                            lsAllAF.Add(newinfo.ptAnchorAF2);
                                            lsAF.Add(newinfo.ptAnchorAF2);
                                        }
                                        else
                                        {
                                            lsAllAF.Add(newinfo.ptAnchorAF1);
                                            lsAF.Add(newinfo.ptAnchorAF1);
                                        }
                                    }
                                }
                            }
                            else //中间的正常取用
                            {
                                // For middle masts every chosen point is added to the chain
                                // without any projection test, so a middle mast always contributes
                                // points once its cell name matches.
                                if (standardmodel.ColumnCode == newinfo.ColumnCode || standardHardbeamModel.ColumnCode == newinfo.ColumnCode)
                                {
                                    if (bAF)
                                    {
                                        // AF middle masts add P2, P3 and P4 to the chain, but only
                                        // P3 becomes a span end, so the sag points run between the
                                        // P3 points of neighbouring masts.
                                        newinfo.ptAF1 = MSUtil.GetBasePointOfCellByCellName(element, "P2");
                                        newinfo.ptAF2 = MSUtil.GetBasePointOfCellByCellName(element, "P3");
                                        newinfo.ptAF3 = MSUtil.GetBasePointOfCellByCellName(element, "P4");
                                        lsAllAF.Add(newinfo.ptAF2);
                                        lsAF.Add(newinfo.ptAF1);
                                        lsAF.Add(newinfo.ptAF2);
                                        lsAF.Add(newinfo.ptAF3);
                                    }
                                    else
                                    {
                                        newinfo.ptPW1 = MSUtil.GetBasePointOfCellByCellName(element, "P0");
                                        newinfo.ptPW2 = MSUtil.GetBasePointOfCellByCellName(element, "P1");
                                        // The PW span end is the midpoint of P0 and P1. Example:
                                        // P0 (0,0,5) and P1 (2,0,5) give (1,0,5). This midpoint is
                                        // not itself added to lsPW.
                                        lsAllPW.Add((newinfo.ptPW1 + newinfo.ptPW2) * 0.5);
                                        lsPW.Add(newinfo.ptPW1);
                                        lsPW.Add(newinfo.ptPW2);
                                    }
                                }
                                else
                                {
                                    // The else-branch middle masts use the same P2–P4 AF layout as
                                    // the standard ones.
                                    newinfo.ptAF1 = MSUtil.GetBasePointOfCellByCellName(element, "P2");
                                    newinfo.ptAF2 = MSUtil.GetBasePointOfCellByCellName(element, "P3");
                                    newinfo.ptAF3 = MSUtil.GetBasePointOfCellByCellName(element, "P4");
                                    lsAllAF.Add(newinfo.ptAF2);
                                    lsAF.Add(newinfo.ptAF1);
                                    lsAF.Add(newinfo.ptAF2);
                                    lsAF.Add(newinfo.ptAF3);
                                }
                            }
                        }
                    }
                    // The progress bar is updated once for every mast, including skipped ones, so
                    // its count matches lineInfos.Count.
                    KSJProgressBar.UpdateProgressBar(i, newinfo.ColumnCode);
                }
                if (bAF)
                {
                    // Span ends are ordered by straight-line distance from the world origin, and
                    // this order decides which pairs form a span. Example: ends at 100 m and 150 m
                    // from the origin become neighbours.
                    lsAllAF.Sort((l, r) =>
                    {
                        return l.Distance(DPoint3d.Zero).CompareTo(r.Distance(DPoint3d.Zero));
                    });
                    #region 根据匀点生成样条线
                    // Each long span is split into six equal steps.
                    int nInsertNumbers = 6;
                    for (int i = 0; i < lsAllAF.Count - 1; i++)
                    {
                        DPoint3d ptOne = lsAllAF[i];
                        // A span end lying within 0.001 of the origin does not start a span,
                        // though it can still end the span before it.
                        if (!MathUtility.DoubleEqual(ptOne.Distance(DPoint3d.Zero), 0, 0.001))
                        {
                            DPoint3d ptTwo = lsAllAF[i + 1];
                            double dis = ptOne.Distance(ptTwo);
                            // Spans shorter than 8 get no inserted points, so the chain runs
                            // straight between their ends.
                            if (dis >= 8)//8米内不插值
                            {
                                //段间距 分成6份比较合适
                                double step = dis / nInsertNumbers;
                                DVector3d DiffVector = ptTwo - ptOne;
                                DiffVector.NormalizeInPlace();
                                // j stops at 5, so nothing is placed at the far end of the span;
                                // ptTwo is already in lsAF as an end point or a middle mast's P3.
                                for (int j = 1; j < nInsertNumbers; j++)
                                {
                                    // The point moves along the 3D chord from ptOne, so X and Y
                                    // follow the chord; Z is then reset to ptOne's height.
                                    DPoint3d ptInsert = DPoint3d.Add(ptOne, DiffVector, j * step);
                                    ptInsert.Z = ptOne.Z;
                                    //根据前后两个顶点和距离计算出曲线线的Z值
                                    double hAdd = GetCableInfos(j * step,dis, ptOne.Z, ptTwo.Z, LineType.AF);
                                    ptInsert.Z -= hAdd;
                                    lsAF.Add(ptInsert);
                                }
                            }
                        }
                    }
                    // The inserted points were appended after the mast points, so the whole chain
                    // is re-ordered with the same origin-distance rule before the alignment is
                    // built.
                    lsAF.Sort((l, r) =>
                    {
                        return l.Distance(DPoint3d.Zero).CompareTo(r.Distance(DPoint3d.Zero));
                    });
                    #endregion
                    // Points within 0.001 of the origin are left out of the chain.
                    List<DPoint3d> arr = new List<DPoint3d>();
                    foreach (var item in lsAF)
                    {
                        if (!MathUtility.DoubleEqual(item.Distance(DPoint3d.Zero), 0, 0.001))
                        {
                            arr.Add(item);
                        }
                    }
                    //绘制样条线 
                    if (arr.Count > 0)
                    {
                        // A temporary alignment is built through the chain points, and the
                        // corridor below is swept along it.
                        LinearEntity2dInPlan alignment2 = AlignmentUtil.CreateAlignmentByPointsAndElements(objectSpace, geometricModel, arr, "ocl", "Alignment\\Geom_Baseline");
                        // Transient mode wraps the corridor creation and its template drop;
                        // PersistTransients runs once the drop is added.
                        objectSpace.StartTransientMode();
                        Corridor impactCorridor = CorridorTools.NewCorridor(alignment2, alignment2.Name, objectSpace, geometricModel);
                        objectSpace.PersistChanges(impactCorridor);
                        string fullPath = System.IO.Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
                        // The "承力索" template from line.itl is applied over the whole alignment,
                        // from station 0 to its full plan length, with interval 20.
                        CorridorTools.AddCorridorDrop(impactCorridor, fullPath, "承力索", 0, alignment2.PlanGeometry.Length, 20, objectSpace, geometricModel);
                        objectSpace.PersistTransients();
                        // Only mesh surface entities exported from the corridor become wire
                        // elements; other exported entities are ignored.
                        foreach (GeometricEntity item in impactCorridor.GetGeometricEntitiesForExport())
                        {
                            if (item is MeshSurfaceEntity)
                            {
                                // The element is resolved from the entity's object key, and a null
                                // result is skipped.
                                Element meshElement = KSJPresentationEnabler.GetElementByObjectKey(objectSpace.GetObjectKey(item));
                                if (meshElement != null)
                                {
                                    meshElement.AddToModel();
                                    // ColumnCode = anchorName together with classification "导线" is
                                    // what the deletion loop at the top matches. Every mesh of
                                    // this section gets the same ID.
                                    OCLProjectInfosItemType itemAdd = new OCLProjectInfosItemType(meshElement)
                                    {
                                        ID = "FJDX1-AF-" + anchorName,
                                        ColumnCode = anchorName,
                                        Classification = "导线",
                                        Name = placeModels.Find(r => r.AnchorSectionCode == anchorName).AdditionallineType,
                                    };
                                    itemAdd.Attach();
                                }
                            }
                        }
                        // After the meshes are added, the temporary corridor is deleted first and
                        // then the alignment it was built on.
                        KSJDomainModelManager.DeleteKSJObject(objectSpace, impactCorridor);
                        KSJDomainModelManager.DeleteKSJObject(objectSpace, alignment2);
                    }
                }
                else
                {
                    #region PW
                    // The PW span ends are sorted by the same origin-distance rule as the AF ends.
                    lsAllPW.Sort((l, r) =>
                    {
                        return l.Distance(DPoint3d.Zero).CompareTo(r.Distance(DPoint3d.Zero));
                    });
                    #region 根据匀点生成样条线
                    int nInsertNumbers = 6;
                    for (int i = 0; i < lsAllPW.Count - 1; i++)
                    {
                        DPoint3d ptOne = lsAllPW[i];
                        if (!MathUtility.DoubleEqual(ptOne.Distance(DPoint3d.Zero), 0, 0.001))
                        {
                            DPoint3d ptTwo = lsAllPW[i + 1];
                            double dis = ptOne.Distance(ptTwo);
                            // The same 8 threshold and six-step split apply to PW spans.
                            if (dis >= 8)//8米内不插值
                            {
                                //段间距 分成6份比较合适
                                double step = dis / nInsertNumbers;
                                DVector3d DiffVector = ptTwo - ptOne;
                                DiffVector.NormalizeInPlace();
                                // Unlike the AF loop, j reaches 6 here. Example: dis 48 gives step
                                // 8 and points at 8 through 48, the last sitting at ptTwo's place
                                // with a recomputed height.
                                for (int j = 1; j <= nInsertNumbers; j++)
                                {
                                    // A middle mast's span end is the P0/P1 midpoint, not in the
                                    // chain, but the last span ends on an anchor point that is.
                                    if (j == nInsertNumbers && i == lsAllPW.Count - 2) break;
                                    DPoint3d ptInsert = DPoint3d.Add(ptOne, DiffVector, j * step);
                                    ptInsert.Z = ptOne.Z;
                                    //根据前后两个顶点和距离计算出曲线线的Z值
                                    double hAdd = GetCableInfos(j*step,dis, ptOne.Z, ptTwo.Z, LineType.PW);
                                    ptInsert.Z -= hAdd;
                                    lsPW.Add(ptInsert);
                                }
                            }
                        }
                    }
                    // As in the AF branch, the mast points and inserted points are merged into one
                    // origin-ordered chain.
                    lsPW.Sort((l, r) =>
                    {
                        return l.Distance(DPoint3d.Zero).CompareTo(r.Distance(DPoint3d.Zero));
                    });
                    #endregion
                    // Points within 0.001 of the origin are dropped before the alignment is built.
                    List<DPoint3d> arr = new List<DPoint3d>();
                    foreach (var item in lsPW)
                    {
                        if (!MathUtility.DoubleEqual(item.Distance(DPoint3d.Zero), 0, 0.001))
                        {
                            arr.Add(item);
                        }
                    }
                    //绘制样条线 
                    if (arr.Count > 0)
                    {
                        // The same temporary alignment, corridor and "承力索" drop are built for PW
                        // as for AF.
                        LinearEntity2dInPlan alignment2 = AlignmentUtil.CreateAlignmentByPointsAndElements(objectSpace, geometricModel, arr, "ocl", "Alignment\\Geom_Baseline");
                        objectSpace.StartTransientMode();
                        Corridor impactCorridor = CorridorTools.NewCorridor(alignment2, alignment2.Name, objectSpace, geometricModel);
                        objectSpace.PersistChanges(impactCorridor);
                        string fullPath = System.IO.Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
                        CorridorTools.AddCorridorDrop(impactCorridor, fullPath, "承力索", 0, alignment2.PlanGeometry.Length, 20, objectSpace, geometricModel);
                        objectSpace.PersistTransients();
                        foreach (GeometricEntity item in impactCorridor.GetGeometricEntitiesForExport())
                        {
                            if (item is MeshSurfaceEntity)
                            {
                                Element meshElement = KSJPresentationEnabler.GetElementByObjectKey(objectSpace.GetObjectKey(item));
                                if (meshElement != null)
                                {
                                    meshElement.AddToModel();
                                    // The tag differs from the AF one only in the "FJDX1-PW-" ID
                                    // prefix, so the deletion loop at the top finds both kinds the
                                    // same way.
                                    OCLProjectInfosItemType itemAdd = new OCLProjectInfosItemType(meshElement)
                                    {
                                        ID = "FJDX1-PW-" + anchorName,
                                        ColumnCode = anchorName,
                                        Classification = "导线",
                                        Name = placeModels.Find(r => r.AnchorSectionCode == anchorName).AdditionallineType,
                                    };
                                    itemAdd.Attach();
                                }
                            }
                        }
                        // The temporary corridor is removed before its alignment, in the same
                        // order as the AF branch.
                        KSJDomainModelManager.DeleteKSJObject(objectSpace, impactCorridor);
                        KSJDomainModelManager.DeleteKSJObject(objectSpace, alignment2);
                    }
                    #endregion
                }
                // The bar is closed after either branch, including when no chain was drawn; it is
                // not closed if an exception escapes earlier.
                KSJProgressBar.EndProgressBar();
                #endregion

                #endregion
            }
        }
    }
}

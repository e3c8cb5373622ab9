/*
 * Builds the overhead wiring for one run of supports. From a list of MastAndBracketInfo it picks
 * one contact point and a set of carrier points per support, then sorts them along the plan axis
 * with the larger span. It sweeps the contact wire along a temporary corridor fitted through the
 * contact points, and places dropper clamps and rods in every span plus elastic slings where
 * catenary types are "弹性". Only then does it build the carrier cable, because the dropper loop
 * adds points to the carrier list. It then places centre-anchorage assemblies at supports flagged
 * "是", and tags every element it adds from the text argument.
 */
#pragma warning disable CS1591
using System;
using System.Collections.Generic;
using System.Linq;
using Bentley.CifNET.GeometryModel;
using Bentley.CifNET.GeometryModel.RoadwayDesigner;
using Bentley.CifNET.LinearGeometry;
using Bentley.CifNET.Model;
using Bentley.CifNET.Objects;
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.ItemType;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using KSJ.SDK.CivilCorridor;
using KSJ.SDK.CivilNet;
using KSJ.SDK.DomainModel;
using KSJ.SDK.MstnNet;
using KSJ.SDK.PlatformNET.ItemType;
using KSJ.PublicFunc.Util;
using System.IO;

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// 创建几何图形的方法类
    /// </summary>
    public partial class PublicFunMethods
    {
        /// <summary>
        /// 创建导线（简单悬挂有、无吊弦创建不同）
        /// </summary>
        /// <param name="objectSpace"></param>
        /// <param name="geometricModel"></param>
        /// <param name="infos"></param>
        /// <param name="alignment"></param>
        public static void CreateCable(IObjectSpace objectSpace, GeometricModel geometricModel,
            List<MastAndBracketInfo> infos, LinearEntity2dInPlan alignment, string text = "", bool bStation = false)
        {
            // points feeds the contact-wire alignment. It gets one contact point per support, or
            // both anchor contact points at an anchored end of the run.
            List<DPoint3d> points = new List<DPoint3d>();
            // ptsCarrier feeds the carrier-cable alignment. It gets three carrier points per
            // support (two at an anchored end), and the dropper loop appends more carrier-height
            // points later, so the cable passes over every dropper and sling.
            List<DPoint3d> ptsCarrier = new List<DPoint3d>();
            // ptsCarriers holds one carrier point per support: ptCarrier2, 5 or 8 (the middle of
            // the chosen three) or ptAnchorCarrier1. Entry i pairs with ptsContacts[i] to give a
            // span's carrier chord.
            List<DPoint3d> ptsCarriers = new List<DPoint3d>();
            // ptsContacts holds the one contact point chosen per support; each two consecutive
            // entries bound a span that gets droppers.
            List<DPoint3d> ptsContacts = new List<DPoint3d>();
            // Throughout this loop a point within 1E-3 of the origin counts as unset. Each support
            // adds at most one entry to ptsContacts and ptsCarriers.
            for (int i = 0; i < infos.Count; i++)
            {
                // item is only read here; the info objects themselves are not changed anywhere in
                // this method.
                MastAndBracketInfo item = infos[i];
                // A support is skipped when neither its first contact point nor its first anchor
                // contact point is set.
                if (item.ptContact1.Distance(DPoint3d.Zero).DoubleEqual(0, 1E-3))
                {
                    if (item.ptAnchorContact1.Distance(DPoint3d.Zero).DoubleEqual(0, 1E-3))
                    {
                        // Skipped supports add nothing to any list, so they also never start or
                        // end a span.
                        continue;
                    }
                }

                // It is also skipped when its first carrier point and its anchor contact point are
                // both unset. So a set anchor point keeps a support even when its cantilever
                // points are empty.
                if (item.ptCarrier1.Distance(DPoint3d.Zero).DoubleEqual(0, 1E-3))
                {
                    if (item.ptAnchorContact1.Distance(DPoint3d.Zero).DoubleEqual(0, 1E-3))
                    {
                        continue;
                    }
                }

                // The first and last entries of infos are the ends of the run. There a set anchor
                // takes precedence over the cantilever points, and the anchor contact and anchor
                // carrier points are used instead.
                if (i == 0 || i == infos.Count - 1)
                {
                    if (item.ptAnchorContact1.Distance(DPoint3d.Zero).DoubleUnEqual(0, 1E-3))
                    {
                        // Both anchor contact points go into the wire alignment, but only the
                        // first becomes a span end for droppers. Likewise only the first anchor
                        // carrier point becomes a carrier chord end.
                        points.Add(item.ptAnchorContact1);
                        points.Add(item.ptAnchorContact2);
                        ptsCarrier.Add(item.ptAnchorCarrier1);
                        ptsCarrier.Add(item.ptAnchorCarrier2);
                        ptsContacts.Add(item.ptAnchorContact1);
                        ptsCarriers.Add(item.ptAnchorCarrier1);
                    }
                    else
                    {
                        // An end without an anchor uses the first cantilever set: contact1 with
                        // carriers 1 to 3, and carrier2 as the chord end.
                        points.Add(item.ptContact1);
                        ptsCarrier.Add(item.ptCarrier1);
                        ptsCarrier.Add(item.ptCarrier2);
                        ptsCarrier.Add(item.ptCarrier3);
                        ptsContacts.Add(item.ptContact1);
                        ptsCarriers.Add(item.ptCarrier2);
                    }
                }
                else
                {
                    // A middle support with two set contact points must pick one of them. With
                    // only contact1 set it falls through to the plain case further down. If
                    // contact1 is unset it adds nothing, even when it has an anchor point.
                    if (item.ptContact1.Distance(DPoint3d.Zero).DoubleUnEqual(0, 1E-3))
                    {
                        if (item.ptContact2.Distance(DPoint3d.Zero).DoubleUnEqual(0, 1E-3))
                        {
                            // With no ConnettionPoint the pick depends on the support's place in
                            // infos. Before the middle of the list, the contact nearer the
                            // alignment start wins; from the middle on, the farther one wins. E.g.
                            // with 9 entries, i from 0 to 4 satisfy i < 4.5.
                            if (string.IsNullOrEmpty(item.ConnettionPoint))
                            {
                                if (i < infos.Count * 0.5)
                                {
                                    // DistanceAlong is the station of the point's perpendicular
                                    // foot on the input plan alignment. Comparing the two stations
                                    // orders the contacts along the track; on equal stations
                                    // contact2 is taken.
                                    if (alignment.PlanGeometry
                                            .ProjectPointOnPerpendicular(item.ptContact1).DistanceAlong <
                                        alignment.PlanGeometry
                                            .ProjectPointOnPerpendicular(item.ptContact2).DistanceAlong)
                                    {
                                        // Contact1 always pairs with carriers 1 to 3 and chord end
                                        // carrier2. Contact2 pairs with carriers 4 to 6 and
                                        // carrier5, and contact3 with carriers 7 to 9 and
                                        // carrier8; every branch below keeps this pairing.
                                        points.Add(item.ptContact1);
                                        ptsCarrier.Add(item.ptCarrier1);
                                        ptsCarrier.Add(item.ptCarrier2);
                                        ptsCarrier.Add(item.ptCarrier3);
                                        ptsContacts.Add(item.ptContact1);
                                        ptsCarriers.Add(item.ptCarrier2);
                                    }
                                    else
                                    {
                                        points.Add(item.ptContact2);
                                        ptsCarrier.Add(item.ptCarrier4);
                                        ptsCarrier.Add(item.ptCarrier5);
                                        ptsCarrier.Add(item.ptCarrier6);
                                        ptsContacts.Add(item.ptContact2);
                                        ptsCarriers.Add(item.ptCarrier5);
                                    }
                                }
                                else
                                {
                                    // Second half of the list: the contact further along the
                                    // alignment wins, and on equal stations contact2 is again
                                    // taken.
                                    if (alignment.PlanGeometry
                                            .ProjectPointOnPerpendicular(item.ptContact1).DistanceAlong >
                                        alignment.PlanGeometry
                                            .ProjectPointOnPerpendicular(item.ptContact2).DistanceAlong)
                                    {
                                        points.Add(item.ptContact1);
                                        ptsCarrier.Add(item.ptCarrier1);
                                        ptsCarrier.Add(item.ptCarrier2);
                                        ptsCarrier.Add(item.ptCarrier3);
                                        ptsContacts.Add(item.ptContact1);
                                        ptsCarriers.Add(item.ptCarrier2);
                                    }
                                    else
                                    {
                                        points.Add(item.ptContact2);
                                        ptsCarrier.Add(item.ptCarrier4);
                                        ptsCarrier.Add(item.ptCarrier5);
                                        ptsCarrier.Add(item.ptCarrier6);
                                        ptsContacts.Add(item.ptContact2);
                                        ptsCarriers.Add(item.ptCarrier5);
                                    }
                                }
                            }
                            else
                            {
                                // With three set contacts, "大", "小" and "中" pick the contact with
                                // the greatest, least or middle station. The comparisons are
                                // strict, so when two stations tie no branch may match and the
                                // support adds nothing. Any other ConnettionPoint value also adds
                                // nothing.
                                if (item.ptContact3.Distance(DPoint3d.Zero).DoubleUnEqual(0, 1E-3))
                                {
                                    // The three stations are computed once and shared by all three
                                    // comparisons.
                                    double di1 = alignment.PlanGeometry
                                        .ProjectPointOnPerpendicular(item.ptContact1).DistanceAlong;
                                    double di2 = alignment.PlanGeometry
                                        .ProjectPointOnPerpendicular(item.ptContact2).DistanceAlong;
                                    double di3 = alignment.PlanGeometry
                                        .ProjectPointOnPerpendicular(item.ptContact3).DistanceAlong;
                                    if (item.ConnettionPoint == "大")
                                    {
                                        if (di1 > di2 && di1 > di3)
                                        {
                                            points.Add(item.ptContact1);
                                            ptsCarrier.Add(item.ptCarrier1);
                                            ptsCarrier.Add(item.ptCarrier2);
                                            ptsCarrier.Add(item.ptCarrier3);
                                            ptsContacts.Add(item.ptContact1);
                                            ptsCarriers.Add(item.ptCarrier2);
                                        }
                                        else if (di2 > di1 && di2 > di3)
                                        {
                                            points.Add(item.ptContact2);
                                            ptsCarrier.Add(item.ptCarrier4);
                                            ptsCarrier.Add(item.ptCarrier5);
                                            ptsCarrier.Add(item.ptCarrier6);
                                            ptsContacts.Add(item.ptContact2);
                                            ptsCarriers.Add(item.ptCarrier5);
                                        }
                                        else if (di3 > di1 && di3 > di2)
                                        {
                                            points.Add(item.ptContact3);
                                            ptsCarrier.Add(item.ptCarrier7);
                                            ptsCarrier.Add(item.ptCarrier8);
                                            ptsCarrier.Add(item.ptCarrier9);
                                            ptsContacts.Add(item.ptContact3);
                                            ptsCarriers.Add(item.ptCarrier8);
                                        }
                                    }

                                    if (item.ConnettionPoint == "小")
                                    {
                                        if (di1 < di2 && di1 < di3)
                                        {
                                            points.Add(item.ptContact1);
                                            ptsCarrier.Add(item.ptCarrier1);
                                            ptsCarrier.Add(item.ptCarrier2);
                                            ptsCarrier.Add(item.ptCarrier3);
                                            ptsContacts.Add(item.ptContact1);
                                            ptsCarriers.Add(item.ptCarrier2);
                                        }
                                        else if (di2 < di1 && di2 < di3)
                                        {
                                            points.Add(item.ptContact2);
                                            ptsCarrier.Add(item.ptCarrier4);
                                            ptsCarrier.Add(item.ptCarrier5);
                                            ptsCarrier.Add(item.ptCarrier6);
                                            ptsContacts.Add(item.ptContact2);
                                            ptsCarriers.Add(item.ptCarrier5);
                                        }
                                        else if (di3 < di1 && di3 < di2)
                                        {
                                            points.Add(item.ptContact3);
                                            ptsCarrier.Add(item.ptCarrier7);
                                            ptsCarrier.Add(item.ptCarrier8);
                                            ptsCarrier.Add(item.ptCarrier9);
                                            ptsContacts.Add(item.ptContact3);
                                            ptsCarriers.Add(item.ptCarrier8);
                                        }
                                    }

                                    if (item.ConnettionPoint == "中")
                                    {
                                        // "中" picks the contact whose station lies strictly
                                        // between the other two, in either order. E.g. stations
                                        // 12, 10 and 15 pick contact1.
                                        if ((di1 > di2 && di1 < di3) || (di1 < di2 && di1 > di3))
                                        {
                                            points.Add(item.ptContact1);
                                            ptsCarrier.Add(item.ptCarrier1);
                                            ptsCarrier.Add(item.ptCarrier2);
                                            ptsCarrier.Add(item.ptCarrier3);
                                            ptsContacts.Add(item.ptContact1);
                                            ptsCarriers.Add(item.ptCarrier2);
                                        }
                                        else if ((di2 > di1 && di2 < di3) || (di2 < di1 && di2 > di3))
                                        {
                                            points.Add(item.ptContact2);
                                            ptsCarrier.Add(item.ptCarrier4);
                                            ptsCarrier.Add(item.ptCarrier5);
                                            ptsCarrier.Add(item.ptCarrier6);
                                            ptsContacts.Add(item.ptContact2);
                                            ptsCarriers.Add(item.ptCarrier5);
                                        }
                                        else if ((di3 < di1 && di3 > di2) || (di3 > di1 && di3 < di2))
                                        {
                                            points.Add(item.ptContact3);
                                            ptsCarrier.Add(item.ptCarrier7);
                                            ptsCarrier.Add(item.ptCarrier8);
                                            ptsCarrier.Add(item.ptCarrier9);
                                            ptsContacts.Add(item.ptContact3);
                                            ptsCarriers.Add(item.ptCarrier8);
                                        }
                                    }
                                }
                                else
                                {
                                    // With two set contacts and a ConnettionPoint, "大" takes the
                                    // larger station and "小" the smaller. So when contact1 comes
                                    // first along the track, "大" means contact2; other values add
                                    // nothing.
                                    if (alignment.PlanGeometry
                                            .ProjectPointOnPerpendicular(item.ptContact1).DistanceAlong <
                                        alignment.PlanGeometry
                                            .ProjectPointOnPerpendicular(item.ptContact2).DistanceAlong)
                                    {
                                        if (item.ConnettionPoint == "大")
                                        {
                                            points.Add(item.ptContact2);
                                            ptsCarrier.Add(item.ptCarrier4);
                                            ptsCarrier.Add(item.ptCarrier5);
                                            ptsCarrier.Add(item.ptCarrier6);
                                            ptsContacts.Add(item.ptContact2);
                                            ptsCarriers.Add(item.ptCarrier5);
                                        }

                                        if (item.ConnettionPoint == "小")
                                        {
                                            points.Add(item.ptContact1);
                                            ptsCarrier.Add(item.ptCarrier1);
                                            ptsCarrier.Add(item.ptCarrier2);
                                            ptsCarrier.Add(item.ptCarrier3);
                                            ptsContacts.Add(item.ptContact1);
                                            ptsCarriers.Add(item.ptCarrier2);
                                        }
                                    }
                                    else
                                    {
                                        // Here contact1's station is not below contact2's, so the
                                        // roles swap: "小" takes contact2 and "大" takes contact1.
                                        if (item.ConnettionPoint == "小")
                                        {
                                            points.Add(item.ptContact2);
                                            ptsCarrier.Add(item.ptCarrier4);
                                            ptsCarrier.Add(item.ptCarrier5);
                                            ptsCarrier.Add(item.ptCarrier6);
                                            ptsContacts.Add(item.ptContact2);
                                            ptsCarriers.Add(item.ptCarrier5);
                                        }

                                        if (item.ConnettionPoint == "大")
                                        {
                                            points.Add(item.ptContact1);
                                            ptsCarrier.Add(item.ptCarrier1);
                                            ptsCarrier.Add(item.ptCarrier2);
                                            ptsCarrier.Add(item.ptCarrier3);
                                            ptsContacts.Add(item.ptContact1);
                                            ptsCarriers.Add(item.ptCarrier2);
                                        }
                                    }
                                }
                            }

                            // This continue skips the plain single-contact case below, which would
                            // otherwise add contact1 to every list a second time.
                            continue;
                        }
                    }

                    // Plain case for a middle support: contact1 and its carrier set, reached when
                    // contact2 is unset.
                    if (item.ptContact1.Distance(DPoint3d.Zero).DoubleUnEqual(0, 1E-3))
                    {
                        points.Add(item.ptContact1);
                        ptsCarrier.Add(item.ptCarrier1);
                        ptsCarrier.Add(item.ptCarrier2);
                        ptsCarrier.Add(item.ptCarrier3);
                        ptsContacts.Add(item.ptContact1);
                        ptsCarriers.Add(item.ptCarrier2);
                    }
                }
            }

            // With fewer than two contact points or carrier chord ends there is no span, so the
            // method returns before drawing anything.
            if (ptsContacts.Count < 2)
            {
                return;
            }

            if (ptsCarriers.Count < 2)
            {
                return;
            }
            // The X span is compared with the Y span between the first and last collected point,
            // both unsigned, so a run toward decreasing X or Y picks its axis too. All the lists
            // (and the sling and carrier points below) are sorted along the axis with the larger
            // span, so the alignments run in one direction.
            //点中的第一个点和最后一个点作差
            double xSpan = points.Last().X - points.First().X;
            //x/y方向上差值最大的沿着该方向排序
            bool bAlongX = Math.Abs(xSpan) > Math.Abs(points.Last().Y - points.First().Y);
            // The droppers pair ptsContacts[i] with ptsCarriers[i] after these separate sorts. So
            // each support's contact and chord-end carrier point must sort to the same position.
            if (bAlongX)
            {
                points.Sort((a, b) => a.X.CompareTo(b.X));
                ptsCarrier.Sort((a, b) => a.X.CompareTo(b.X));
                ptsContacts.Sort((a, b) => a.X.CompareTo(b.X));
                ptsCarriers.Sort((a, b) => a.X.CompareTo(b.X));
            }
            else
            {
                points.Sort((a, b) => a.Y.CompareTo(b.Y));
                ptsCarrier.Sort((a, b) => a.Y.CompareTo(b.Y));
                ptsContacts.Sort((a, b) => a.Y.CompareTo(b.Y));
                ptsCarriers.Sort((a, b) => a.Y.CompareTo(b.Y));
            }

            // ptsContact collects sling points, not span ends; the name is close to ptsContacts.
            // The dropper loop fills it with pairs at elastic span ends, and the sling loop
            // consumes it.
            List<DPoint3d> ptsContact = new List<DPoint3d>();
            // A temporary alignment is fitted through the sorted contact points. It only serves as
            // the corridor baseline and is deleted once its meshes are exported.
            LinearEntity2dInPlan alignmentContact = AlignmentUtil.CreateAlignmentByPointsAndElements(objectSpace,
                geometricModel, points, "ocl", "Alignment\\Geom_Baseline");

            // Transient mode starts before the corridor is built and is closed by
            // PersistTransients once the template drop is added. Only then are the corridor's
            // geometric entities read.
            objectSpace.StartTransientMode();
            Corridor contactCorridor = CorridorTools.NewCorridor(alignmentContact, alignmentContact.Name,
                objectSpace, geometricModel);
            objectSpace.PersistChanges(contactCorridor);
            // Both the contact wire and the carrier cable use line.itl from the app-data templates
            // folder.
            string lib = Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
            // The template "接触线01" is dropped over the whole alignment, from station 0 to its plan
            // length; 20 is passed through unchanged.
            CorridorTools.AddCorridorDrop(contactCorridor, lib, "接触线01", 0,
                alignmentContact.PlanGeometry.Length, 20, objectSpace, geometricModel);

            objectSpace.PersistTransients();
            // Only mesh surfaces are exported. Each is looked up as a drawing element by its
            // object key, then added to the model and tagged JCX-<text> with ColumnCode text.
            foreach (GeometricEntity gi in contactCorridor.GetGeometricEntitiesForExport())
            {
                if (gi is MeshSurfaceEntity)
                {
                    // A mesh with no element for its key is passed over without error.
                    Element element = KSJPresentationEnabler.GetElementByObjectKey(objectSpace.GetObjectKey(gi));
                    if (element != null)
                    {
                        element.AddToModel();
                        OCLProjectInfosItemType attribute = new OCLProjectInfosItemType(element)
                        {
                            ID = "JCX-" + text,
                            ColumnCode = text,
                            Classification = "导线",
                            Name = "接触线"
                        };
                        attribute.Attach();
                    }
                }
            }

            // The helper corridor and alignment are deleted only after their meshes have been
            // added and tagged.
            KSJDomainModelManager.DeleteKSJObject(objectSpace, contactCorridor);
            KSJDomainModelManager.DeleteKSJObject(objectSpace, alignmentContact);

            // This cell library holds both dropper clamps and the elastic sling clamp; it is
            // attached here and reused by the sling loop.
            string strCellLibPath = Path.Combine(EBDSystem.Instance.DgnlibTempaltePath + "\\隧外区间接触网族库文件\\5、接触悬挂\\线夹\\吊弦及弹性吊索线夹.dgnlib");

            // The progress range is the number of contact points. It advances once per span, so it
            // ends at Count - 1.
            KSJProgressBar.StartProgressBar($"正在创建锚段{text}吊弦……", 0, ptsContacts.Count);
            KSJCell.AttachLibrary(strCellLibPath);
            // The support that gave a collected contact point (an anchor's or a cantilever's).
            Func<DPoint3d, MastAndBracketInfo> infoOf = pt => infos.Find(f => new[] { f.ptAnchorContact1, f.ptContact1, f.ptContact2, f.ptContact3 }.Contains(pt));
            // Each span runs from ptsContacts[i] to ptsContacts[i+1]. The infoOf lookup matches a
            // point against the four contact fields of each info, so every span end maps back to
            // the support it was taken from.
            for (int i = 0; i < ptsContacts.Count - 1; i++)
            {
                DPoint3d prev = ptsContacts[i];
                DPoint3d next = ptsContacts[i + 1];
                // Length of the contact chord; the first and last droppers sit 5 in from each end.
                double dCabel = prev.Distance(next);
                // Spans shorter than 10 have no room for the two 5-long end bays and get no
                // droppers and no sling points. They still advance the progress bar only through
                // the skipped update.
                if (dCabel < 10)
                {
                    continue;
                }

                // Dropper count and suspension type are read from the support whose contact point
                // starts the span (the sorted points need not follow infos, which may also hold
                // skipped supports).
                int handerNum = infoOf(prev).HangerNum;
                // The catenary types at both span ends decide where sling points are made. The
                // very first span start and very last span end are forced to "简单", so the run's
                // outer ends never get a sling.
                string prevType = infoOf(prev).CatenaryType;
                if (i == 0)
                {
                    prevType = "简单";
                }

                string nextType = infoOf(next).CatenaryType;
                if (i == ptsContacts.Count - 2)
                {
                    nextType = "简单";
                }

                // Dropper spacing: the 10 taken by the two end bays is removed and the rest is
                // split into HangerNum - 1 gaps. E.g. span 50 with HangerNum 5 gives yusu = 40 / 4
                // = 10 and droppers at 5, 15, 25, 35 and 45. With HangerNum 1 only j = 1 runs, at
                // 5, so yusu is not used; with 0 no dropper is made.
                double yusu = (dCabel - 10) / (handerNum - 2 + 1);
                DVector3d unitSwing = new DVector3d(prev, next);
                // Unit direction of the contact chord from prev to next; all dropper plan
                // positions are laid out along it from prev.
                unitSwing.NormalizeInPlace();

                //吊弦、承力索
                DPoint3d prevCarrier = ptsCarriers[i];
                // The carrier chord of the same span. Its length and end heights go into
                // GetCableInfos, and the result is subtracted from prevCarrier.Z to give the
                // carrier height at a dropper.
                DPoint3d nextCarrier = ptsCarriers[i + 1];
                double dCabel2 = prevCarrier.Distance(nextCarrier);
                // j numbers the droppers of this span from 1 to HangerNum.
                for (int j = 1; j < handerNum + 1; j++)
                {
                    double dDis2 = yusu;
                    //所有的吊线柱吊线夹
                    if (j == 1)
                    {
                        // The first dropper always sits 5 from the span start, and each later one
                        // another yusu along.
                        dDis2 = 5;
                    }
                    else
                    {
                        dDis2 = 5 + yusu * (j - 1);
                    }

                    // Carrier drop at dDis2 from the span start, for a chord of length dCabel2
                    // between the two end heights.
                    double sag = GetCableInfos(dDis2, dCabel2, prevCarrier.Z, nextCarrier.Z, LineType.Carrier);
                    // The dropper's plan position is measured along the contact chord, not the
                    // carrier chord. The contact clamp goes here and the carrier clamp goes at
                    // carrierPoint.
                    DPoint3d dPoint2 = DPoint3d.Add(prev, unitSwing, dDis2);
                    // The carrier clamp starts as a copy of the contact clamp's plan position,
                    // with only its height replaced by the carrier height.
                    DPoint3d carrierPoint = dPoint2;
                    carrierPoint.Z = prevCarrier.Z - sag;
                    //第一个和最后一个要参与拉出线路
                    if (j == 1 && prevType == "弹性")
                    {
                        // Elastic span start: a sling point pt1 is set 9 along the chord, 0.05
                        // below the carrier curve there. This first dropper's carrier end drops a
                        // further 0.1, i.e. 0.15 below the curve at 9, while keeping its plan
                        // position at 5.
                        DPoint3d pt1 = DPoint3d.Add(prev, unitSwing, 9);
                        sag = GetCableInfos(9, dCabel2, prevCarrier.Z, nextCarrier.Z, LineType.Carrier);
                        pt1.Z = prevCarrier.Z - sag - 0.05;
                        carrierPoint.Z = prevCarrier.Z - sag - 0.05 - 0.1;
                        // pt1 joins the carrier points so the carrier cable runs through the
                        // sling. pt1 and the dropper's carrier end go to the sling list, but that
                        // carrier end is not added to ptsCarrier.
                        ptsCarrier.Add(pt1);
                        ptsContact.Add(pt1);
                        ptsContact.Add(carrierPoint);
                    }
                    else if (j == handerNum && nextType == "弹性")
                    {
                        // Elastic span end, mirrored: the sling point sits dCabel2 - 9 along the
                        // contact chord, using the carrier chord length. For an elastic support
                        // between a 50 span and the next, this gives sling points at 41 and 45
                        // before it and at 5 and 9 after it.
                        DPoint3d pt1 = DPoint3d.Add(prev, unitSwing, dCabel2 - 9);
                        sag = GetCableInfos(dCabel2 - 9, dCabel2, prevCarrier.Z, nextCarrier.Z, LineType.Carrier);
                        pt1.Z = prevCarrier.Z - sag - 0.05;
                        carrierPoint.Z = prevCarrier.Z - sag - 0.05 - 0.1;
                        ptsCarrier.Add(pt1);
                        ptsContact.Add(pt1);
                        ptsContact.Add(carrierPoint);
                    }
                    else
                    {
                        // The remaining droppers of a span that starts at an elastic support hang
                        // 0.05 lower. Every one of these carrier ends also joins the carrier
                        // cable.
                        if (prevType == "弹性")
                        {
                            carrierPoint.Z -= 0.05;
                            ptsCarrier.Add(carrierPoint);
                        }
                        else
                        {
                            ptsCarrier.Add(carrierPoint);
                        }
                    }

                    List<Element> lstElem = new List<Element>();
                    // Track tangent at the dropper's perpendicular foot on the input alignment;
                    // both clamps are turned by it.
                    var alignmentpoit = alignment.PlanGeometry.ProjectPointOnPerpendicular(dPoint2);
                    // Each cell is made at the origin and rotated about the origin before the
                    // move, so it turns in place. Rotating after the move would swing it around
                    // the origin.
                    Element cell2 = KSJCell.CreateCellFromLib("接触线吊弦线夹", DPoint3d.Zero,
                        DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, strCellLibPath);
                    if (cell2 != null)
                    {
                        MSUtil.Rotate(cell2, RotateType.Z,
                            DPoint3d.Zero, alignmentpoit.TangentDirection);
                        MSUtil.Move(cell2, dPoint2);
                        lstElem.Add(cell2);
                    }

                    // The rod runs between the cells' "P0" base points rather than the computed
                    // positions, so it ends exactly on the clamps' attachment points.
                    dPoint2 = MSUtil.GetBasePointOfCellByCellName(cell2, "P0");
                    Element cell3 = KSJCell.CreateCellFromLib("承力索吊弦线夹", DPoint3d.Zero, DMatrix3d.Identity,
                        new DPoint3d(1, 1, 1), true, strCellLibPath);
                    if (cell3 != null)
                    {
                        MSUtil.Rotate(cell3, RotateType.Z,
                            DPoint3d.Zero, alignmentpoit.TangentDirection);
                        MSUtil.Move(cell3, carrierPoint);
                        lstElem.Add(cell3);
                    }

                    carrierPoint = MSUtil.GetBasePointOfCellByCellName(cell3, "P0");
                    // Dropper rod: a 0.002-radius circle in the XY plane, swept along the line
                    // from contact clamp to carrier clamp.
                    Element ele = KSJApplication.CreateCircleElement1(dPoint2, 0.002, DMatrix3d.Identity, 0);
                    Element banlineElement = KSJApplication.CreateLineElement2(dPoint2, carrierPoint);
                    Element banlineSurface = KSJApplication.SweepProfileAlongPath3(ele, banlineElement);
                    // Only a successful sweep groups the clamps and rod into one "DX" cell and
                    // adds it to the model. When the sweep fails, this dropper's clamps stay out
                    // of the model.
                    if (banlineSurface != null)
                    {
                        lstElem.Add(banlineSurface);
                        Element cell4 = KSJCell.CreateCellElement1("DX", lstElem, DPoint3d.Zero, false);
                        if (cell4 != null)
                        {
                            cell4.AddToModel();
                            OCLProjectInfosItemType attribute = new OCLProjectInfosItemType(cell4);
                            // The ID suffix is the dropper's index within its span, restarting at
                            // 1 in every span.
                            attribute.ID = "DX-" + text + "-" + (j).ToString();
                            attribute.ColumnCode = text;
                            attribute.Classification = "接触悬挂";
                            attribute.Name = "整体吊弦";
                            attribute.Attach();
                        }
                    }
                }

                // Progress is reported after all droppers of the span are placed, including for
                // spans that got none.
                KSJProgressBar.UpdateProgressBar(i + 1, "");
            }

            KSJProgressBar.EndProgressBar();

            // Sling points are sorted along the chosen axis before grouping, so each group of four
            // consecutive points forms one sling. This assumes that every elastic support added
            // exactly two pairs.
            ptsContact.Sort((a, b) => bAlongX ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
            // After sorting, each group of four is: sling point, dropper carrier end, dropper
            // carrier end, sling point. Trailing points that do not fill a group of four are not
            // drawn.
            if (ptsContact.Count >= 4)
            {
                for (int i = 0; i < ptsContact.Count - 3; i += 4)
                {
                    List<Element> lstElem = new List<Element>();
                    // Sling clamps go on the two outer points only, i and i+3, each turned to the
                    // track tangent at its own foot.
                    var alignmentpoit = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptsContact[i]);
                    Element cell = KSJCell.CreateCellFromLib("弹性吊索线夹", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, strCellLibPath);
                    if (cell != null)
                    {
                        MSUtil.Rotate(cell, RotateType.Z,
                            DPoint3d.Zero, alignmentpoit.TangentDirection);
                        MSUtil.Move(cell, ptsContact[i]);
                        lstElem.Add(cell);
                    }

                    alignmentpoit = alignment.PlanGeometry.ProjectPointOnPerpendicular(ptsContact[i + 3]);
                    Element cell1 = KSJCell.CreateCellFromLib("弹性吊索线夹", DPoint3d.Zero, DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, strCellLibPath);
                    if (cell1 != null)
                    {
                        MSUtil.Rotate(cell1, RotateType.Z,
                            DPoint3d.Zero, alignmentpoit.TangentDirection);
                        MSUtil.Move(cell1, ptsContact[i + 3]);
                        lstElem.Add(cell1);
                    }
                    DPoint3d pt1 = ptsContact[i];
                    DPoint3d pt2 = ptsContact[i + 1];
                    // unitv points from the second sling point to the first. The profile frame's
                    // columns are a horizontal vector perpendicular to unitv, the Z axis, and
                    // unitv itself. So the 0.0035-radius circle stands across the first sling
                    // segment.
                    DVector3d unitv = pt1 - pt2;
                    unitv.NormalizeInPlace();
                    DMatrix3d matrix3D = DMatrix3d.FromColumns(unitv.CrossProduct(DVector3d.UnitZ), DVector3d.UnitZ, unitv);
                    Element ele = KSJApplication.CreateCircleElement1(pt1, 0.0035, matrix3D, 0);
                    // The sling path is a polyline through all four points of the group.
                    Element pLineElement = KSJApplication.CreateLineElement1(new List<DPoint3d>() { ptsContact[i], ptsContact[i + 1], ptsContact[i + 2], ptsContact[i + 3] });
                    Element pElement3 = KSJApplication.SweepProfileAlongPath3(ele, pLineElement);
                    if (pElement3 != null)
                    {
                        lstElem.Add(pElement3);
                        // As with droppers, the clamps and sling reach the model only when the
                        // sweep succeeds, grouped as one "TXDS" cell.
                        Element cell4 = KSJCell.CreateCellElement1("TXDS", lstElem, DPoint3d.Zero, false);
                        if (cell4 != null)
                        {
                            cell4.AddToModel();
                            OCLProjectInfosItemType attribute = new OCLProjectInfosItemType(cell4);
                            // The suffix is the index of the group's first point: 0, 4, 8 and so
                            // on.
                            attribute.ID = "TXDS-" + text + "-" + (i).ToString();
                            attribute.ColumnCode = text;
                            attribute.Classification = "接触悬挂";
                            attribute.Name = "弹性吊索";
                            attribute.Attach();
                        }
                    }
                }
            }

            //承力索
            ptsCarrier.Sort((a, b) => bAlongX ? a.X.CompareTo(b.X) : a.Y.CompareTo(b.Y));
            // The carrier points now include the dropper and sling points, re-sorted on the same
            // axis so the alignment passes through them in order.
            LinearEntity2dInPlan alignmentCarrier = AlignmentUtil.CreateAlignmentByPointsAndElements(objectSpace,
                geometricModel, ptsCarrier, "ocl", "Alignment\\Geom_Baseline");
            objectSpace.StartTransientMode();
            Corridor corrdionCarrier = CorridorTools.NewCorridor(alignmentCarrier, alignmentCarrier.Name,
                objectSpace, geometricModel);
            objectSpace.PersistChanges(corrdionCarrier);
            string lib1 = Path.Combine(EBDSystem.Instance.AppDataTemplatesPath, "line.itl");
            // Same corridor pattern as the contact wire, with the template "承力索" over the full
            // length.
            CorridorTools.AddCorridorDrop(corrdionCarrier, lib1, "承力索", 0,
                alignmentCarrier.PlanGeometry.Length, 20, objectSpace, geometricModel);

            objectSpace.PersistTransients();
            foreach (GeometricEntity gi in corrdionCarrier.GetGeometricEntitiesForExport())
            {
                if (gi is MeshSurfaceEntity)
                {
                    Element element = KSJPresentationEnabler.GetElementByObjectKey(objectSpace.GetObjectKey(gi));
                    if (element != null)
                    {
                        element.AddToModel();
                        // The carrier mesh is tagged CLS-<text>, and its Name comes from the first
                        // support's CarrierType, so one type names the whole run.
                        OCLProjectInfosItemType attribute = new OCLProjectInfosItemType(element)
                        {
                            ID = "CLS-" + text,
                            ColumnCode = text,
                            Classification = "导线",
                            Name = infos[0].CarrierType
                        };
                        attribute.Attach();
                    }
                }
            }

            // Removed after export, as with the contact wire. ptsCarrier itself stays sorted and
            // is reused below to snap the anchorage clamps onto the built cable.
            KSJDomainModelManager.DeleteKSJObject(objectSpace, corrdionCarrier);
            KSJDomainModelManager.DeleteKSJObject(objectSpace, alignmentCarrier);

            //线夹创建
            int nClampIndex = 0;
            // nClampIndex counts anchorage parts across all centre anchorages of the run and gives
            // each ZXMJ tag its suffix. A flagged support reads infos[i-1] and infos[i+1], so it
            // needs a neighbour on each side; as the first or last entry the list indexer throws.
            for (int i = 0; i < infos.Count; i++)
            {
                MastAndBracketInfo item = infos[i];
                // Only supports whose IsCentreAnchorage is "是" get an assembly.
                if (item.IsCentreAnchorage == "是")
                {
                    List<Element> lstElem = new List<Element>();
                    // A MastAndBracketModel loaded for this column picks the branch: a matching
                    // ColumnCode selects this branch. Otherwise the TunnelMastAndBracketModel
                    // branch runs, unless bStation is set, in which case nothing is drawn for the
                    // support.
                    MastAndBracketModel cellInfoModel = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);
                    if (cellInfoModel.ColumnCode == item.ColumnCode)
                    {
                        //有两个下锚和一个中心锚节锚节
                        string strCellLibPathCenter = Path.Combine(EBDSystem.Instance.DgnlibTempaltePath + "\\隧外区间接触网族库文件\\5、接触悬挂\\中心锚结\\隧外中心锚结.dgnlib");

                        // The parts of one assembly collect in lstElem. The points its anchor rope
                        // passes through collect in lstThreePoint.
                        KSJCell.AttachLibrary(strCellLibPathCenter);
                        MastAndBracketModel cellInfoModel1 = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, infos[i - 1].ColumnCode);
                        MastAndBracketModel cellInfoModel2 = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, infos[i + 1].ColumnCode);
                        DPoint3d pile1Point = new DPoint3d();
                        DPoint3d pile2Point = new DPoint3d();
                        List<DPoint3d> lstThreePoint = new List<DPoint3d>();
                        if (cellInfoModel1 != null)
                        {
                            Element cell1 = KSJCell.CreateCellFromLib("中心锚结下锚", DPoint3d.Zero,
                                DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, strCellLibPathCenter);
                            if (cell1 != null)
                            {
                                nClampIndex++;
                                // Down-anchor position: the previous support's station, offset
                                // sideways by that support's model Cx, then raised 7.8.
                                DPoint3d basePoint = AlignmentUtil.GetPointAtThreeDSpace(alignment, infos[i - 1].Distance, cellInfoModel1.Cx);

                                LinearPoint point1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(basePoint);
                                MSUtil.Rotate(cell1, RotateType.Z,
                                    DPoint3d.Zero,
                                    point1.TangentDirection);
                                MSUtil.Move(cell1, new DPoint3d(basePoint.X, basePoint.Y, basePoint.Z + 7.8));
                                lstElem.Add(cell1);
                                // The rope starts from each down anchor's "P1" base point.
                                pile1Point = MSUtil.GetBasePointOfCellByCellName(cell1, "P1");
                                lstThreePoint.Add(pile1Point);
                            }
                        }

                        if (cellInfoModel2 != null)
                        {
                            Element cell2 = KSJCell.CreateCellFromLib("中心锚结下锚", DPoint3d.Zero,
                                DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, strCellLibPathCenter);
                            if (cell2 != null)
                            {
                                nClampIndex++;
                                // The next support's down anchor is turned a further half turn, so
                                // the two anchors face each other across the centre support.
                                DPoint3d basePoint = AlignmentUtil.GetPointAtThreeDSpace(alignment, infos[i + 1].Distance, cellInfoModel2.Cx);
                                LinearPoint point1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(basePoint);
                                MSUtil.Rotate(cell2, RotateType.Z,
                                    DPoint3d.Zero,
                                    Math.PI + point1.TangentDirection);
                                MSUtil.Move(cell2, new DPoint3d(basePoint.X, basePoint.Y, basePoint.Z + 7.8));
                                lstElem.Add(cell2);

                                pile2Point = MSUtil.GetBasePointOfCellByCellName(cell2, "P1");
                                lstThreePoint.Add(pile2Point);
                            }
                        }

                        Element cell3 = KSJCell.CreateCellFromLib("承力索中心锚结线夹", DPoint3d.Zero, DMatrix3d.Identity,
                            new DPoint3d(1, 1, 1), false, strCellLibPathCenter);

                        //承力索
                        if (cell3 != null)
                        {
                            nClampIndex++;
                            Element cell31 = KSJCell.CreateCellFromLib("承力索中心锚结线夹", DPoint3d.Zero,
                                DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, strCellLibPathCenter);

                            // Despite the names, ptContact1 to 3 hold ptCarrier2 of the previous,
                            // this and the next support.
                            DPoint3d ptContact1 = infos[i - 1].ptCarrier2;
                            DPoint3d ptContact2 = infos[i].ptCarrier2;
                            DPoint3d ptContact3 = infos[i + 1].ptCarrier2;

                            // First carrier clamp: 0.6 from this support's carrier point toward
                            // the previous one. Its fallback height is the previous span's carrier
                            // curve at (span - 0.6) from the previous support, which is the same
                            // spot.
                            double dHei = 0.6;
                            double dysus = GetCableInfos(ptContact1.Distance(ptContact2) - dHei,
                                ptContact1.Distance(ptContact2),
                                ptContact1.Z, ptContact2.Z, LineType.Carrier);
                            DVector3d unitswing = ptContact1 - ptContact2;
                            unitswing.NormalizeInPlace();
                            DPoint3d dPoint = DPoint3d.Add(ptContact2, unitswing, dHei);
                            DPoint3d InsectPoint = new DPoint3d();
                            bool bFlag = false;
                            // Snapping: a vertical segment from 10 below to 10 above the clamp is
                            // tested against each segment of the sorted carrier polyline, with
                            // tolerance 0.1, stopping at the first hit.
                            for (int m = 0; m < ptsCarrier.Count - 1; m++)
                            {
                                DPoint3d prev11 = dPoint + DPoint3d.FromXYZ(0, 0, -10);
                                DPoint3d end11 = dPoint + DPoint3d.FromXYZ(0, 0, 10);
                                bFlag = Intersection_Point(prev11, end11, ptsCarrier[m],
                                    ptsCarrier[m + 1], ref InsectPoint, true, 0.1);
                                if (bFlag == true)
                                {
                                    break;
                                }
                            }

                            // The sag-based height is set first and serves as the fallback.
                            dPoint.Z = ptContact1.Z;
                            dPoint.Z -= dysus;
                            // The hit replaces that position only when Intersection_Point reports
                            // one and none of its coordinates is zero.
                            if (InsectPoint.X.DoubleUnEqual(0, 1E-3) &&
                                InsectPoint.Y.DoubleUnEqual(0, 1E-3) &&
                                InsectPoint.Z.DoubleUnEqual(0, 1E-3) && bFlag == true)
                            {
                                dPoint = InsectPoint;
                            }
                            var alignmentpoit = alignment.PlanGeometry.ProjectPointOnPerpendicular(dPoint);
                            if (cell3 != null)
                            {
                                MSUtil.Rotate(cell3, RotateType.Z,
                                    DPoint3d.Zero,
                                    alignmentpoit.TangentDirection);
                                MSUtil.Move(cell3, dPoint);
                                lstElem.Add(cell3);

                                // P2 and P0 of each carrier clamp are points the anchor rope
                                // passes through.
                                lstThreePoint.Add(MSUtil.GetBasePointOfCellByCellName(cell3, "P2"));
                                lstThreePoint.Add(MSUtil.GetBasePointOfCellByCellName(cell3, "P0"));
                            }

                            // Second carrier clamp, mirrored: 0.6 from this support toward the
                            // next, with its height from the next span's curve measured from this
                            // support, then snapped in the same way.
                            dysus = GetCableInfos(dHei, ptContact3.Distance(ptContact2), ptContact2.Z, ptContact3.Z,
                                LineType.Carrier);
                            DVector3d unitswing1 = ptContact3 - ptContact2;
                            unitswing1.NormalizeInPlace();
                            DPoint3d dPoint1 = DPoint3d.Add(ptContact2, unitswing1, dHei);
                            InsectPoint = new DPoint3d();
                            bFlag = false;
                            for (int m = 0; m < ptsCarrier.Count - 1; m++)
                            {
                                DPoint3d prev11 = dPoint1 + DPoint3d.FromXYZ(0, 0, -10);
                                DPoint3d end11 = dPoint1 + DPoint3d.FromXYZ(0, 0, 10);
                                bFlag = Intersection_Point(prev11, end11, ptsCarrier[m],
                                    ptsCarrier[m + 1], ref InsectPoint, true, 0.1);
                                if (bFlag == true)
                                {
                                    break;
                                }
                            }

                            dPoint1.Z = ptContact2.Z;
                            dPoint1.Z -= dysus;
                            if (InsectPoint.X.DoubleUnEqual(0, 1E-3) &&
                                InsectPoint.Y.DoubleUnEqual(0, 1E-3) &&
                                InsectPoint.Z.DoubleUnEqual(0, 1E-3) && bFlag == true)
                            {
                                dPoint1 = InsectPoint;
                            }

                            alignmentpoit = alignment.PlanGeometry.ProjectPointOnPerpendicular(dPoint1);
                            if (cell31 != null)
                            {
                                MSUtil.Rotate(cell31, RotateType.Z,
                                    DPoint3d.Zero,
                                    alignmentpoit.TangentDirection);
                                MSUtil.Move(cell31, dPoint1);
                                lstElem.Add(cell31);

                                lstThreePoint.Add(MSUtil.GetBasePointOfCellByCellName(cell31, "P2"));
                                lstThreePoint.Add(MSUtil.GetBasePointOfCellByCellName(cell31, "P0"));
                            }

                            /////接触线线夹
                            Element cell4 = KSJCell.CreateCellFromLib("接触线中心锚结线夹-防断", DPoint3d.Zero,
                                DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, strCellLibPathCenter);
                            // The contact-wire parts below sit inside the check on the first
                            // carrier clamp, so they are only built when that cell exists.
                            if (cell4 != null)
                            {
                                // From here ptContact1 to 3 are the actual contact points of the
                                // previous, this and the next support.
                                ptContact1 = infos[i - 1].ptContact1;
                                ptContact2 = infos[i].ptContact1;
                                ptContact3 = infos[i + 1].ptContact1;

                                unitswing = ptContact2 - ptContact1;
                                unitswing.NormalizeInPlace();
                                // Contact-wire clamp at the middle of the span from the previous
                                // support to this one.
                                dPoint = DPoint3d.Add(ptContact1, unitswing,
                                    ptContact1.Distance(ptContact2) * 0.5);
                                alignmentpoit = alignment.PlanGeometry.ProjectPointOnPerpendicular(dPoint);

                                MSUtil.Rotate(cell4, RotateType.Z,
                                    DPoint3d.Zero,
                                    alignmentpoit.TangentDirection);
                                MSUtil.Move(cell4, dPoint);

                                lstElem.Add(cell4);

                                ///绳子从线夹上引出
                                DPoint3d expolrt2 = MSUtil.GetBasePointOfCellByCellName(cell4, "P0");
                                Element cell5 = KSJCell.CreateCellFromLib("承力索中心锚结线夹-防断", DPoint3d.Zero,
                                    DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, strCellLibPathCenter);
                                // Its carrier clamp sits 1.8 past that midpoint toward this
                                // support. E.g. a 40 span puts the wire clamp at 20 and the
                                // carrier clamp at 21.8 from the previous support. The sag is
                                // evaluated at that same distance.
                                dHei = 1.8;
                                dysus = GetCableInfos(ptContact1.Distance(ptContact2) * 0.5 + dHei,
                                    ptContact1.Distance(ptContact2),
                                    ptContact1.Z, ptContact2.Z, LineType.Carrier);
                                dPoint = DPoint3d.Add(ptContact1, unitswing,
                                    ptContact1.Distance(ptContact2) * 0.5 + dHei);
                                InsectPoint = new DPoint3d();
                                bFlag = false;
                                for (int m = 0; m < ptsCarrier.Count - 1; m++)
                                {
                                    DPoint3d prev11 = dPoint + DPoint3d.FromXYZ(0, 0, -10);
                                    DPoint3d end11 = dPoint + DPoint3d.FromXYZ(0, 0, 10);
                                    bFlag = Intersection_Point(prev11, end11, ptsCarrier[m],
                                        ptsCarrier[m + 1], ref InsectPoint, true, 0.1);
                                    if (bFlag == true)
                                    {
                                        break;
                                    }
                                }

                                // The fallback height starts from the previous support's carrier
                                // height, and the clamp is snapped to the carrier polyline when a
                                // hit is found.
                                dPoint.Z = infos[i - 1].ptCarrier2.Z;
                                dPoint.Z -= dysus;
                                if (InsectPoint.X.DoubleUnEqual(0, 1E-3) &&
                                    InsectPoint.Y.DoubleUnEqual(0, 1E-3) &&
                                    InsectPoint.Z.DoubleUnEqual(0, 1E-3) && bFlag == true)
                                {
                                    dPoint = InsectPoint;
                                }

                                alignmentpoit = alignment.PlanGeometry.ProjectPointOnPerpendicular(dPoint);
                                if (cell5 != null)
                                {
                                    lstElem.Add(cell5);
                                    // This carrier clamp is turned a half turn, facing the
                                    // opposite way to the wire clamp.
                                    MSUtil.Rotate(cell5, RotateType.Z,
                                        DPoint3d.Zero,
                                        alignmentpoit.TangentDirection + Math.PI);
                                    MSUtil.Move(cell5, dPoint);
                                    DPoint3d ex1 = MSUtil.GetBasePointOfCellByCellName(cell5, "P0");

                                    // A rope of radius 0.007 runs from the wire clamp's P0 to the
                                    // carrier clamp's P0, with its profile standing across the
                                    // rope. If the sweep fails, a bare line is kept instead, so
                                    // this tie is always present.
                                    DVector3d unitv = expolrt2 - ex1;
                                    unitv.NormalizeInPlace();
                                    DMatrix3d matrix3D =
                                        DMatrix3d.FromColumns(unitv.CrossProduct(DVector3d.UnitZ),
                                            DVector3d.UnitZ, unitv);
                                    Element ele1 = KSJApplication.CreateCircleElement1(expolrt2, 7 / 1000.0,
                                        matrix3D, 0);
                                    Element pLinE2 = KSJApplication.CreateLineElement2(expolrt2, ex1);
                                    Element pSurface = KSJApplication.SweepProfileAlongPath3(ele1, pLinE2);
                                    if (pSurface != null)
                                    {
                                        lstElem.Add(pSurface);
                                    }
                                    else
                                    {
                                        Element pLinE21 = KSJApplication.CreateLineElement2(expolrt2, ex1);
                                        lstElem.Add(pLinE21);
                                    }
                                }

                                Element cell51 = KSJCell.CreateCellFromLib("接触线中心锚结线夹-防断", DPoint3d.Zero,
                                    DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, strCellLibPathCenter);

                                // Second side, from this support to the next: the wire clamp sits
                                // at the midpoint, turned a half turn. Its carrier clamp sits 1.8
                                // short of the midpoint, again on the side toward this support.
                                ptContact1 = infos[i - 1].ptContact1;
                                ptContact2 = infos[i].ptContact1;
                                ptContact3 = infos[i + 1].ptContact1;

                                unitswing = ptContact3 - ptContact2;
                                unitswing.NormalizeInPlace();
                                dPoint = DPoint3d.Add(ptContact2, unitswing,
                                    ptContact3.Distance(ptContact2) * 0.5);
                                alignmentpoit = alignment.PlanGeometry.ProjectPointOnPerpendicular(dPoint);

                                MSUtil.Rotate(cell51, RotateType.Z,
                                    DPoint3d.Zero,
                                    alignmentpoit.TangentDirection + Math.PI);
                                MSUtil.Move(cell51, dPoint);

                                lstElem.Add(cell51);

                                ///绳子从线夹上引出
                                expolrt2 = MSUtil.GetBasePointOfCellByCellName(cell51, "P0");
                                Element cell6 = KSJCell.CreateCellFromLib("承力索中心锚结线夹-防断", DPoint3d.Zero,
                                    DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, strCellLibPathCenter);
                                // Sag at (half span - 1.8) from this support; the fallback height
                                // starts from this support's carrier point and snaps as before.
                                dysus = GetCableInfos(ptContact3.Distance(ptContact2) * 0.5 - dHei,
                                    ptContact3.Distance(ptContact2),
                                    ptContact2.Z, ptContact3.Z, LineType.Carrier);
                                dPoint = DPoint3d.Add(ptContact2, unitswing,
                                    ptContact3.Distance(ptContact2) * 0.5 - dHei);
                                InsectPoint = new DPoint3d();
                                bFlag = false;
                                for (int m = 0; m < ptsCarrier.Count - 1; m++)
                                {
                                    DPoint3d prev11 = dPoint + DPoint3d.FromXYZ(0, 0, -10);
                                    DPoint3d end11 = dPoint + DPoint3d.FromXYZ(0, 0, 10);
                                    bFlag = Intersection_Point(prev11, end11, ptsCarrier[m],
                                        ptsCarrier[m + 1], ref InsectPoint, true, 0.1);
                                    if (bFlag == true)
                                    {
                                        break;
                                    }
                                }

                                dPoint.Z = infos[i].ptCarrier2.Z;
                                dPoint.Z -= dysus;
                                if (InsectPoint.X.DoubleUnEqual(0, 1E-3) &&
                                    InsectPoint.Y.DoubleUnEqual(0, 1E-3) &&
                                    InsectPoint.Z.DoubleUnEqual(0, 1E-3) && bFlag == true)
                                {
                                    dPoint = InsectPoint;
                                }

                                alignmentpoit = alignment.PlanGeometry.ProjectPointOnPerpendicular(dPoint);
                                if (cell6 != null)
                                {
                                    lstElem.Add(cell6);
                                    MSUtil.Rotate(cell6, RotateType.Z,
                                        DPoint3d.Zero,
                                        alignmentpoit.TangentDirection);
                                    MSUtil.Move(cell6, dPoint);
                                    DPoint3d ex2 = MSUtil.GetBasePointOfCellByCellName(cell6, "P0");

                                    DVector3d unitv = expolrt2 - ex2;
                                    unitv.NormalizeInPlace();
                                    DMatrix3d matrix3D =
                                        DMatrix3d.FromColumns(unitv.CrossProduct(DVector3d.UnitZ),
                                            DVector3d.UnitZ, unitv);
                                    Element ele1 = KSJApplication.CreateCircleElement1(expolrt2, 7 / 1000.0,
                                        matrix3D, 0);
                                    Element pLinE2 = KSJApplication.CreateLineElement2(expolrt2
                                        , ex2);
                                    Element pSurface1 = KSJApplication.SweepProfileAlongPath3(ele1, pLinE2);
                                    if (pSurface1 != null)
                                    {
                                        lstElem.Add(pSurface1);
                                    }
                                    else
                                    {
                                        Element pLinE21 = KSJApplication.CreateLineElement2(expolrt2, ex2);
                                        lstElem.Add(pLinE21);
                                    }
                                }
                            }
                        }

                        // This support's own carrier points ptCarrier4 to 6 always join the rope
                        // path, so at least three points exist and pt1 and pt2 are valid. The list
                        // is sorted by X alone, not by the axis chosen earlier.
                        lstThreePoint.Add(item.ptCarrier4);
                        lstThreePoint.Add(item.ptCarrier5);
                        lstThreePoint.Add(item.ptCarrier6);
                        lstThreePoint.Sort((x, y) => x.X.CompareTo(y.X));
                        DPoint3d pt1 = lstThreePoint[0];
                        DPoint3d pt2 = lstThreePoint[1];
                        // The profile circle, radius 0.007, starts at the first rope point raised
                        // 0.0075 and stands across the first segment; unitv1 points from the
                        // second point to the first.
                        DVector3d unitv1 = pt1 - pt2;
                        unitv1.NormalizeInPlace();
                        DPoint3d centerStart = pt1;
                        centerStart.Z += 0.0075;
                        DMatrix3d matrix3D1 =
                            DMatrix3d.FromColumns(unitv1.CrossProduct(DVector3d.UnitZ),
                                DVector3d.UnitZ, unitv1);
                        Element ele = KSJApplication.CreateCircleElement1(centerStart, 7 / 1000.0, matrix3D1, 0);
                        // The rope path runs through the down-anchor points, the carrier clamp
                        // points and the support's carrier points, in X order.
                        Element pLinE23 = KSJApplication.CreateLineElement1(lstThreePoint);
                        Element pSurface2 = KSJApplication.SweepProfileAlongPath3(ele, pLinE23);
                        // Every part of the assembly reaches the model only through the "ZXMJ"
                        // cell, so if this sweep fails none of them is added.
                        if (pSurface2 != null)
                        {
                            lstElem.Add(pSurface2);
                            Element cell32 = KSJCell.CreateCellElement1("ZXMJ", lstElem, DPoint3d.Zero, false);
                            if (cell32 != null)
                            {
                                cell32.AddToModel();
                                OCLProjectInfosItemType attribute = new OCLProjectInfosItemType(cell32);
                                // The counter is bumped before tagging. With both down anchors and
                                // the carrier clamp made, the first assembly of a run gets suffix
                                // 4.
                                nClampIndex++;
                                attribute.ID = "ZXMJ-" + text + "-" + nClampIndex.ToString();
                                attribute.ColumnCode = text;
                                attribute.Classification = "接触悬挂";
                                attribute.Name = "中心锚节";
                                attribute.Attach();
                            }
                        }
                    }
                    //隧内区间
                    else if (cellInfoModel.ColumnCode != item.ColumnCode && !bStation)
                    {
                        // Tunnel-model branch: both anchors are placed from this support's own
                        // station, 7 behind and 7 ahead, offset by the tunnel model's Cx.
                        TunnelMastAndBracketModel cellInfoModelTunnel = new TunnelMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, item.ColumnCode);

                        string strCellLibPathCenter = Path.Combine(EBDSystem.Instance.DgnlibTempaltePath + "\\隧内区间接触网族库文件\\5、接触悬挂\\中心锚结\\隧内中心锚结.dgnlib");

                        KSJCell.AttachLibrary(strCellLibPathCenter);

                        DPoint3d basePoint = AlignmentUtil.GetPointAtThreeDSpace(alignment, item.Distance - 7, cellInfoModelTunnel.Cx);
                        DPoint3d basePoint1 = AlignmentUtil.GetPointAtThreeDSpace(alignment, item.Distance + 7, cellInfoModelTunnel.Cx);
                        DPoint3d pile1Point = new DPoint3d();
                        DPoint3d pile2Point = new DPoint3d();
                        List<DPoint3d> lstThreePoint = new List<DPoint3d>();

                        Element cell1 = KSJCell.CreateCellFromLib("隧内中心锚结下锚", DPoint3d.Zero,
                            DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, strCellLibPathCenter);
                        if (cell1 != null)
                        {
                            LinearPoint point1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(basePoint);
                            MSUtil.Rotate(cell1, RotateType.Z,
                                DPoint3d.Zero,
                                point1.TangentDirection);
                            // The anchors here are raised 9.8, and the rope starts at their "P0"
                            // base points.
                            MSUtil.Move(cell1, new DPoint3d(basePoint.X, basePoint.Y, basePoint.Z + 9.8));
                            lstElem.Add(cell1);
                            pile1Point = MSUtil.GetBasePointOfCellByCellName(cell1, "P0");
                            lstThreePoint.Add(pile1Point);
                        }

                        Element cell2 = KSJCell.CreateCellFromLib("隧内中心锚结下锚", DPoint3d.Zero,
                            DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, strCellLibPathCenter);
                        if (cell2 != null)
                        {
                            LinearPoint point1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(basePoint1);
                            MSUtil.Rotate(cell2, RotateType.Z,
                                DPoint3d.Zero,
                                Math.PI + point1.TangentDirection);
                            // The second anchor gets the extra half turn, as in the first branch.
                            MSUtil.Move(cell2, new DPoint3d(basePoint1.X, basePoint1.Y, basePoint1.Z + 9.8));
                            lstElem.Add(cell2);

                            pile2Point = MSUtil.GetBasePointOfCellByCellName(cell2, "P0");
                            lstThreePoint.Add(pile2Point);
                        }

                        Element cell3 = KSJCell.CreateCellFromLib("隧内中心锚结线夹", DPoint3d.Zero, DMatrix3d.Identity,
                            new DPoint3d(1, 1, 1), false, strCellLibPathCenter);

                        //承力索
                        if (cell3 != null)
                        {
                            Element cell31 = KSJCell.CreateCellFromLib("隧内中心锚结线夹", DPoint3d.Zero,
                                DMatrix3d.Identity, new DPoint3d(1, 1, 1), false, strCellLibPathCenter);

                            // This branch centres on this support's ptCarrier5, placing a clamp
                            // 0.6 to each side. Heights come from the sag curve only, with no
                            // snapping to the carrier polyline and no contact-wire parts.
                            DPoint3d ptContact1 = infos[i - 1].ptCarrier2;
                            DPoint3d ptContact2 = infos[i].ptCarrier5;
                            DPoint3d ptContact3 = infos[i + 1].ptCarrier2;

                            double dHei = 0.6;
                            double dysus = GetCableInfos(ptContact1.Distance(ptContact2) - dHei,
                                ptContact1.Distance(ptContact2),
                                ptContact1.Z, ptContact2.Z, LineType.Carrier);
                            DVector3d unitswing = ptContact1 - ptContact2;
                            unitswing.NormalizeInPlace();
                            DPoint3d dPoint = DPoint3d.Add(ptContact2, unitswing, dHei);
                            dPoint.Z = ptContact1.Z;
                            dPoint.Z -= dysus;
                            LinearPoint point1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(dPoint);

                            MSUtil.Rotate(cell3, RotateType.Z,
                                DPoint3d.Zero,
                                point1.TangentDirection);
                            MSUtil.Move(cell3, dPoint);
                            lstElem.Add(cell3);
                            lstThreePoint.Add(MSUtil.GetBasePointOfCellByCellName(cell3, "P2"));
                            lstThreePoint.Add(MSUtil.GetBasePointOfCellByCellName(cell3, "P0"));

                            // The second clamp is measured 0.6 from this support toward the next,
                            // with the sag taken from that span.
                            dysus = GetCableInfos(dHei, ptContact3.Distance(ptContact2), ptContact2.Z, ptContact3.Z,
                                LineType.Carrier);
                            DVector3d unitswing1 = ptContact3 - ptContact2;
                            unitswing1.NormalizeInPlace();
                            DPoint3d dPoint1 = DPoint3d.Add(ptContact2, unitswing1, dHei);
                            dPoint1.Z = ptContact2.Z;
                            dPoint1.Z -= dysus;
                            point1 = alignment.PlanGeometry.ProjectPointOnPerpendicular(dPoint1);

                            MSUtil.Rotate(cell31, RotateType.Z,
                                DPoint3d.Zero,
                                point1.TangentDirection);
                            MSUtil.Move(cell31, dPoint1);
                            lstElem.Add(cell31);
                            lstThreePoint.Add(MSUtil.GetBasePointOfCellByCellName(cell31, "P2"));
                            lstThreePoint.Add(MSUtil.GetBasePointOfCellByCellName(cell31, "P0"));
                        }

                        // As before, the three carrier points guarantee at least three rope
                        // points, sorted by X alone.
                        lstThreePoint.Add(item.ptCarrier4);
                        lstThreePoint.Add(item.ptCarrier5);
                        lstThreePoint.Add(item.ptCarrier6);
                        lstThreePoint.Sort((x, y) => x.X.CompareTo(y.X));

                        DPoint3d pt1 = lstThreePoint[0];
                        DPoint3d pt2 = lstThreePoint[1];
                        DVector3d unitv1 = pt1 - pt2;
                        unitv1.NormalizeInPlace();
                        DPoint3d centerStart = pt1;
                        centerStart.Z += 0.0075;
                        DMatrix3d matrix3D1 =
                            DMatrix3d.FromColumns(unitv1.CrossProduct(DVector3d.UnitZ),
                                DVector3d.UnitZ, unitv1);
                        // Same rope profile as the first branch: radius 0.007, raised 0.0075,
                        // standing across the first segment.
                        Element ele = KSJApplication.CreateCircleElement1(centerStart, 7 / 1000.0, matrix3D1, 0);
                        Element pLinE21 = KSJApplication.CreateLineElement1(lstThreePoint);
                        Element pSurface2 = KSJApplication.SweepProfileAlongPath3(ele, pLinE21);
                        if (pSurface2 != null)
                        {
                            // The rope goes into the "ZXMJ" cell, which is tagged.
                            lstElem.Add(pSurface2);
                            Element cell32 = KSJCell.CreateCellElement1("ZXMJ", lstElem, DPoint3d.Zero, false);
                            if (cell32 != null)
                            {
                                cell32.AddToModel();
                                OCLProjectInfosItemType attribute = new OCLProjectInfosItemType(cell32);
                                // In this branch nClampIndex grows only here, once per tagged
                                // assembly.
                                nClampIndex++;
                                attribute.ID = "ZXMJ-" + text + "-" + nClampIndex.ToString();
                                attribute.ColumnCode = text;
                                attribute.Classification = "接触悬挂";
                                attribute.Name = "隧内中心锚结拉线";
                                attribute.Attach();
                            }
                        }
                    }
                }
            }
        }
    }
}

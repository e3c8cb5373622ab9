/*
 * Builds and reads the parts of one support column in a DGN model. CreateOCLModel turns the part
 * type paths stored on a MastAndBracketModel into cells loaded from template cell libraries, then
 * places, tags and returns them. GetMBInfos later takes such placed elements and finds the
 * cantilever arm and anchor cells by the same file-name-based cell names. It reads their numbered
 * base points into a MastAndBracketInfo. Both report problems by appending text to a caller-owned
 * list rather than throwing, and Intersection_Point is a separate geometry helper that finds where
 * two 3D lines meet or pass closest.
 */
using Bentley.DgnPlatformNET;
using Bentley.DgnPlatformNET.Elements;
using Bentley.GeometryNET;
using milavan.BIMDesign.Core;
using milavan.BIMDesign.Model;
using milavan.BIMDesign.UI;
using KSJ.PublicFunc.Util;
using KSJ.SDK.MstnNet;
using KSJ.SDK.PlatformNET.Helper;
using System;
using System.Collections.Generic;
using System.IO;

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// Ocl模块中的公共函数方法
    /// </summary>
    public partial class PublicFunMethods
    {
        #region 方法

        #region Intersection_Point: 求两条空间（异面）直线的交点

        /// <summary>
        /// 求两条空间（异面）直线的交点
        /// </summary> 
        /// <param name="pt1">第一条直线的第一个端点</param>
        /// <param name="pt2">第一条直线的第二个端点</param>
        /// <param name="pt3">第二条直线的第一个端点</param>
        /// <param name="pt4">第二条直线的第二个端点</param>
        /// <param name="ptSec">第一条直线和第二条直线的交点</param>
        /// <param name="isVFocus">是否需要判断交点在两条线的中间,true需要</param>
        ///  <param name="epsilon">允许误差值</param>
        /// <returns>是否相交</returns>   
        public static bool Intersection_Point(DPoint3d pt1, DPoint3d pt2, DPoint3d pt3, DPoint3d pt4, ref DPoint3d ptSec, bool isVFocus = false, double epsilon = 0.1)
        {
            //如果知道直线的参数方程，就按图中记号设出直线方程，
            //求出AB = t1*AA1 + CC1 - t2*BB1;从AB与AA1垂直，BB1垂直，
            //求得t1和t2，
            //如果t1,t2都在[0,1]之间，那么交叉，否则不是。        

            //表示向量    

            DVector3d vecA = new DVector3d(pt1, pt2);
            // Lines are taken as pt1 + t1*vecA and pt3 + t2*vecB, so t1 = 0 or 1 gives pt1 or pt2,
            // and likewise t2 on the second line.
            DVector3d vecB = new DVector3d(pt3, pt4);
            // vecC runs from pt3 to pt1; it is the gap between the two lines when both parameters
            // are zero.
            DVector3d vecC = new DVector3d(pt3, pt1);

            // These five dot products are the coefficients of the two equations that make the gap
            // vector perpendicular to both directions; solving them gives the parameters of the
            // closest points.
            double a = vecA.DotProduct(vecA);  //点乘
            double b = vecA.DotProduct(vecB);
            double c = vecB.DotProduct(vecB);
            double d = vecA.DotProduct(vecC);
            double e = vecB.DotProduct(vecC);

            // The denominator equals |vecA|²|vecB|² minus (vecA·vecB)², which is zero when the
            // directions are parallel or a segment has zero length. Example: pt1=(0,0,0),
            // pt2=(2,0,0), pt3=(1,-1,0), pt4=(1,1,0) give a=4, b=0, c=4, d=-2, e=2 and a
            // denominator of 16.
            double denominator = a * c - b * b;
            double t1 = 0.0, t2 = 0.0;
            // The parallel test compares this product of squared lengths with the same epsilon
            // used for the distance, so how parallel lines must be depends on the lengths of the
            // inputs.
            if (MathUtility.DoubleEqual(denominator, 0.0, epsilon))  //分母近似于0,那么两条直线平行
            {
                // For near-parallel lines t1 stays 0, so pt1 itself is used and t2 is its
                // projection onto the second line, divided by whichever of b and c is larger.
                t2 = (b > c ? d / b : e / c);  //求出t2(t1为0)，两条直线平行取一 个点到另一条直线的距离算
            }
            else  //直线相交
            {
                // Continuing the example: t1 = (0*2 - 4*(-2))/16 = 0.5 and t2 = (4*2 - 0*(-2))/16
                // = 0.5.
                t1 = (b * e - c * d) / denominator;
                t2 = (a * e - b * d) / denominator;
            }
            //vecBb1 = t1vecAA1 + vecCC1 - t2vecBB1
            DVector3d vecDis = new DVector3d();
            // vecDis is the vector between the two closest points; in the example it is (-1,1,0) +
            // 0.5*(2,0,0) - 0.5*(0,2,0) = (0,0,0).
            vecDis.X = vecC.X + t1 * vecA.X - t2 * vecB.X;
            vecDis.Y = vecC.Y + t1 * vecA.Y - t2 * vecB.Y;
            vecDis.Z = vecC.Z + t1 * vecA.Z - t2 * vecB.Z;
            // This is the squared gap, not the gap itself.
            double distance = vecDis.DotProduct(vecDis);  //当distance 大于 0时，两条线异面。
            // The test passes when the squared gap is below epsilon + sqrt(epsilon); with the
            // default 0.1 that bound is about 0.416, so closest points up to about 0.645 apart
            // still count as meeting.
            if (distance - Math.Sqrt(epsilon) < epsilon)  //相交,在有些情况下误差会很大              
            {
                // t1 and t2 are not clamped, so endA and endB may lie beyond the given endpoints;
                // only the isVFocus check below limits that.
                DPoint3d endA = DPoint3d.Add(pt1, vecA, t1);
                DPoint3d endB = DPoint3d.Add(pt3, vecB, t2);
                // The result is the midpoint of the two closest points; in the example both are
                // (1,0,0), so ptSec is (1,0,0). ptSec is written before the isVFocus check, so the
                // caller receives it even when that check then returns false.
                ptSec.X = endA.X + endB.X;
                ptSec.Y = endA.Y + endB.Y;
                ptSec.Z = endA.Z + endB.Z;
                ptSec.X *= 0.5;
                ptSec.Y *= 0.5;
                ptSec.Z *= 0.5;

                //验证交点是否在两条线的上
                double distAB = pt1.Distance(pt2);
                // A point off the segment makes the partial distances exceed the length: a point
                // at x=3 against a segment from x=0 to x=2 gives 3 + 1 against 2.
                double distA = pt1.Distance(ptSec);
                double distB = ptSec.Distance(pt2);

                double distCD = pt3.Distance(pt4);
                double distC = pt3.Distance(ptSec);
                double distD = ptSec.Distance(pt4);
                // A point lies between two endpoints when the two partial distances add up to the
                // full length, within 0.001. Only isVFocus asks for that.
                if (!isVFocus || (MathUtility.DoubleEqual(distAB - distA - distB, 0, 0.001) && MathUtility.DoubleEqual(distCD - distC - distD, 0, 0.001)))
                {
                    return true;
                }
                return false;
            }
            // Returned when the closest points are too far apart; ptSec is left unchanged in that
            // case.
            return false;
        }
        #endregion

        #region CreateOCLModel 创建OCL Model

        /// <summary>
        /// 创建OCL Model
        /// </summary>
        /// <param name="model">此支柱</param>
        /// <param name="texts">返回反馈信息</param>
        /// <param name="bStation">是否是线的支柱</param>
        public static List<Element> CreateOCLModel(MastAndBracketModel model, ref List<string> texts, bool bStation = false)
        {
            // Each part type below is a path relative to the template directory. Its last segment
            // is used as the cell name and the folder above it as the cell library, which is
            // attached before the cell is created at the origin with identity rotation and unit
            // scale. A part whose type is empty is skipped without a message; one whose cell comes
            // back null adds a message to texts and is left out.
            string strColumnCode = model.ColumnCode;
            MastAndBracketInfo colInfo = new MastAndBracketInfo();
            colInfo.ColumnCode = strColumnCode;
            string text = string.Empty;
            List<Element> elements = new List<Element>(); //returned elements

            //创建此支柱的支柱基础Cell
            if (!string.IsNullOrEmpty(model.BaseType))
            {
                string modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + model.BaseType;
                string cellName = Path.GetFileName(modelPath);
                modelPath = Path.GetDirectoryName(modelPath);
                KSJCell.AttachLibrary(modelPath); //加载库
                Element colBaseCell = KSJCell.CreateCellFromLib(cellName, new DPoint3d(), DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                if (null != colBaseCell)
                {
                    // Each created cell is tagged with a prefixed copy of the column code, the
                    // column code, a category label, a label joining a fixed prefix to the cell
                    // name, and the station.
                    SetItemTypeToElement(colBaseCell, "JC-" + strColumnCode, strColumnCode, "基础", "支柱基础" + cellName, model.Station);
                    elements.Add(colBaseCell);
                }
                else if (!string.IsNullOrEmpty(model.BaseType))
                {
                    text = string.Format("{0}号支柱在族库{1}无基础model名称{2}", strColumnCode, modelPath, cellName);
                    texts.Add(text);
                }
            }

            //创建此支柱的钢柱Cell
            if (!string.IsNullOrEmpty(model.ColumnType))
            {
                string colFilter = "H型钢柱";
                string modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + model.ColumnType;
                string cellName = Path.GetFileName(modelPath);
                double zhuHao = 0;
                // A purely numeric last segment is treated as a size inside a folder that names
                // the column kind.
                bool bIsColumCode = double.TryParse(cellName, out zhuHao);
                // Outside station mode such a cell is named after its folder plus the number, and
                // the library moves one level up. Example: a type ending in "A\B\12" gives the
                // cell name "B 12" from library folder A, while "A\B\H300" keeps "H300" from
                // folder B.
                if (!bStation && bIsColumCode)
                {
                    modelPath = Path.GetDirectoryName(modelPath);
                    cellName = Path.GetFileName(modelPath) + " " + cellName;
                }
                // The label is chosen from the final cell name, so a renamed numeric cell is also
                // checked for BGZ.
                if (cellName.Contains("BGZ"))
                {
                    colFilter = "等径圆钢柱";
                }
                modelPath = Path.GetDirectoryName(modelPath);
                KSJCell.AttachLibrary(modelPath);//加载库
                Element colCell = KSJCell.CreateCellFromLib(cellName, new DPoint3d(), DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                if (null != colCell)
                {
                    SetItemTypeToElement(colCell, "ZZ-" + strColumnCode, strColumnCode, "支柱", colFilter + cellName, model.Station);
                    elements.Add(colCell);
                }
                else
                {
                    text = string.Format("{0}号支柱在族库{1}无钢柱model名称{2}", strColumnCode, modelPath, cellName);
                    texts.Add(text);
                }
            }

            //创建此支柱的腕臂Cell
            if (!string.IsNullOrEmpty(model.CarpalArmType))
            {
                string modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + model.CarpalArmType;
                string cellName = Path.GetFileName(modelPath);
                modelPath = Path.GetDirectoryName(modelPath);
                KSJCell.AttachLibrary(modelPath);//加载库
                Element carpalArmCell = KSJCell.CreateCellFromLib(cellName, new DPoint3d(), DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                if (null != carpalArmCell)
                {
                    // The arm is shifted 0.135 along X and raised by model.Distance; these offsets
                    // must be applied here because every cell is created at the origin.
                    MSUtil.Move(carpalArmCell, new DPoint3d(0.135, 0, model.Distance));
                    SetItemTypeToElement(carpalArmCell, "WB-" + strColumnCode, strColumnCode, "腕臂", "通化（2016）" + cellName, model.Station);
                    elements.Add(carpalArmCell);
                }
                else
                {
                    text = string.Format("{0}号支柱在族库{1}无腕臂model名称{2}", strColumnCode, modelPath, cellName);
                    texts.Add(text);
                }
            }

            //创建附加导线1
            if (!string.IsNullOrEmpty(model.AdditionalLine1Type))
            {
                string modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + model.AdditionalLine1Type;
                string cellName = Path.GetFileName(modelPath);
                modelPath = Path.GetDirectoryName(modelPath);
                KSJCell.AttachLibrary(modelPath);//加载库
                Element modelAdditionalLine1Cell = KSJCell.CreateCellFromLib(cellName, new DPoint3d(), DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                if (null != modelAdditionalLine1Cell)
                {
                    // Rotating half a turn about X through the origin turns the cell over and maps
                    // Z to -Z, so it must come before the upward move; in the other order the
                    // bracket would end at -AdditionalLine1Distace.
                    MSUtil.Rotate(modelAdditionalLine1Cell, RotateType.X, DPoint3d.Zero, Math.PI);
                    MSUtil.Move(modelAdditionalLine1Cell, new DPoint3d(0, 0, model.AdditionalLine1Distace));
                    SetItemTypeToElement(modelAdditionalLine1Cell, "FJDX1-" + strColumnCode, strColumnCode, "附加线肩架", "京张施网" + cellName, model.Station);
                    elements.Add(modelAdditionalLine1Cell);
                }
                else
                {
                    text = string.Format("{0}号支柱在族库{1}无附加导线1\\model名称{2}", strColumnCode, modelPath, cellName);
                    texts.Add(text);
                }
            }

            //创建附加导线2
            if (!string.IsNullOrEmpty(model.AdditionalLine2Type))
            {
                string modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + model.AdditionalLine2Type;
                string cellName = Path.GetFileName(modelPath);
                modelPath = Path.GetDirectoryName(modelPath);
                KSJCell.AttachLibrary(modelPath);//加载库
                Element modelAdditionalLine2Cell = KSJCell.CreateCellFromLib(cellName, new DPoint3d(), DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                if (null != modelAdditionalLine2Cell)
                {
                    // The second additional line keeps its library orientation and is only raised
                    // by AdditionalLine2Distace.
                    MSUtil.Move(modelAdditionalLine2Cell, new DPoint3d(0, 0, model.AdditionalLine2Distace));
                    SetItemTypeToElement(modelAdditionalLine2Cell, "FJDX2-" + strColumnCode, strColumnCode, "附加线肩架", "京张施网" + cellName, model.Station);
                    elements.Add(modelAdditionalLine2Cell);
                }
                else
                {
                    text = string.Format("{0}号支柱在族库{1}无附加导线2\\model名称{2}", strColumnCode, modelPath, cellName);
                    texts.Add(text);
                }
            }
            //创建锚柱下锚
            if (!string.IsNullOrEmpty(model.AnchorType))
            {
                string modelPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + model.AnchorType;
                string cellName = Path.GetFileName(modelPath);
                modelPath = Path.GetDirectoryName(modelPath);
                KSJCell.AttachLibrary(modelPath);//加载库
                Element AnchorCell = KSJCell.CreateCellFromLib(cellName, new DPoint3d(), DMatrix3d.Identity, new DPoint3d(1, 1, 1), true, modelPath);
                if (null != AnchorCell)
                {
                    // Orientation depends on the sign of Cx and on whether AnchorDirection equals
                    // the start-anchor value; all four combinations apply the same quarter-turn
                    // about X, and two of them also mirror the cell.
                    if (model.Cx > 0)
                    {
                        if (model.AnchorDirection.Equals("起锚"))
                        {
                            MSUtil.Rotate(AnchorCell, RotateType.X, DPoint3d.Zero, -Math.PI / 2);
                        }
                        else
                        {
                            // PlanElementMirror returns an element that replaces AnchorCell; here
                            // the mirror line runs through the origin along the Y axis and is
                            // applied before the rotation.
                            AnchorCell = KSJElementHelper.PlanElementMirror(AnchorCell, new DPoint3d(0, 0, 0), new DPoint3d(0, -9, 0), true);
                            MSUtil.Rotate(AnchorCell, RotateType.X, DPoint3d.Zero, -Math.PI / 2);
                        }

                    }
                    else
                    {
                        if (model.AnchorDirection.Equals("起锚"))
                        {
                            MSUtil.Rotate(AnchorCell, RotateType.X, DPoint3d.Zero, -Math.PI / 2);
                            // Here the mirror line runs along the X axis and is applied after the
                            // rotation, so it acts on the already turned cell.
                            AnchorCell = KSJElementHelper.PlanElementMirror(AnchorCell, new DPoint3d(0, 0, 0), new DPoint3d(-9, 0, 0), true);
                        }
                        else
                        {
                            MSUtil.Rotate(AnchorCell, RotateType.X, DPoint3d.Zero, -Math.PI / 2);
                        }
                    }

                    // The vertical move comes last so that the quarter-turn about X cannot swing
                    // the AnchorDistance offset out of the Z direction.
                    MSUtil.Move(AnchorCell, new DPoint3d(0, 0, model.AnchorDistance));
                    SetItemTypeToElement(AnchorCell, "XM-" + strColumnCode, strColumnCode, "悬挂下锚", "通化（2016）" + cellName, model.Station);
                    elements.Add(AnchorCell);
                }
                else
                {
                    text = string.Format("{0}号支柱在族库{1}无补偿装置model名称{2}", strColumnCode, modelPath, cellName);
                    texts.Add(text);
                }
            }
            // The elements are returned to the caller; texts collects messages from every part, so
            // one call can add several.
            return elements;
        }

        #endregion

        #region GetMBInfos 根据在OCLModel中放置的Element构造和计算所有此支柱的信息

        /// <summary>
        /// 根据在OCLModel中放置的Element构造和计算所有此支柱的信息
        /// </summary>
        /// <param name="allElements">OCLModel中放置的Element集合</param>
        /// <param name="catenaryModel">此支柱悬挂信息表</param>
        /// <param name="texts">错误信息</param>
        /// <param name="bIsStation">是否是站场的</param>
        public static MastAndBracketInfo GetMBInfos(List<Element> allElements, OCLCatenaryModel catenaryModel, ref List<string> texts, bool bIsStation = false)
        {
            // An info object with default fields is returned when allElements contains no shared
            // cells.
            MastAndBracketInfo colInfo = new MastAndBracketInfo();
            //从OCLModel中获取定位点坐标点
            List<SharedCellElement> cells = new List<SharedCellElement>();
            // Only shared cells are kept, because the arm and anchor are later matched by
            // CellName.
            foreach (var ele in allElements)
            {
                if (ele is SharedCellElement)
                {
                    cells.Add(ele as SharedCellElement);
                }
            }
            if (cells.Count > 0)
            {
                double zui = 0;
                // The mast record is loaded by the active rail point code and the column code; a
                // ColumnCode different from the requested one is taken below as no record for this
                // column.
                MastAndBracketModel mbModel = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, catenaryModel.ColumnCode);
                string strCarpalArmName = string.Empty;
                string strAnchorPath = string.Empty;
                string strAnchorName = string.Empty;
                // Outside station mode a missing mast record falls back to the tunnel record for
                // both the arm and the anchor type.
                if (!bIsStation)
                {
                    TunnelMastAndBracketModel tunnelMBModel = new TunnelMastAndBracketModel();
                    if (mbModel.ColumnCode != catenaryModel.ColumnCode)
                    {
                        tunnelMBModel = new TunnelMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, catenaryModel.ColumnCode);
                    }

                    // Paths are built the same way as in CreateOCLModel, so Path.GetFileName
                    // yields the same name that was given to the placed cell.
                    strCarpalArmName = EBDSystem.Instance.DgnlibTempaltePath + "\\" + mbModel.CarpalArmType;
                    strAnchorPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + mbModel.AnchorType;
                    if (mbModel.ColumnCode != catenaryModel.ColumnCode)
                    {
                        strCarpalArmName = EBDSystem.Instance.DgnlibTempaltePath + "\\" + tunnelMBModel.CarpalArmType;
                        strAnchorPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + tunnelMBModel.AnchorType;
                    }

                    strCarpalArmName = Path.GetFileName(strCarpalArmName);
                }
                else
                {
                    strCarpalArmName = EBDSystem.Instance.DgnlibTempaltePath + "\\" + mbModel.CarpalArmType;
                    strAnchorPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + mbModel.AnchorType;
                    // In station mode the lookup order is the mast record, then the tunnel record,
                    // then the hardbeam record for the column.
                    TunnelMastAndBracketModel tunnelMBModel = new TunnelMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, catenaryModel.ColumnCode);
                    if (mbModel.ColumnCode != catenaryModel.ColumnCode)
                    {
                        tunnelMBModel = new TunnelMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, catenaryModel.ColumnCode);
                        if (tunnelMBModel.ColumnCode != catenaryModel.ColumnCode)
                        {
                            HardbeamMastAndBracketModel hardbeamMBModel = new HardbeamMastAndBracketModel();
                            // For a hardbeam column the arm comes from the mast record of the
                            // hardbeam's first column, or from the hardbeam record's own arm type;
                            // the anchor path stays the one from the original mast record.
                            hardbeamMBModel = new HardbeamMastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, catenaryModel.ColumnCode);
                            OCLHardbeamModel hardbeam = new OCLHardbeamModel(ProjectManager.Instance.ActiveRailPointCode, hardbeamMBModel.HardbeamCode);
                            mbModel = new MastAndBracketModel(ProjectManager.Instance.ActiveRailPointCode, hardbeam.ColumnCode1);


                            strCarpalArmName = EBDSystem.Instance.DgnlibTempaltePath + "\\" + mbModel.CarpalArmType;
                            // No row for the first column: the hardbeam's own cantilever.
                            if (mbModel.ColumnCode != hardbeam.ColumnCode1)
                            {
                                strCarpalArmName = EBDSystem.Instance.DgnlibTempaltePath + "\\" + hardbeamMBModel.CarpalArmType;
                            }
                        }
                        else
                        {
                            strCarpalArmName = EBDSystem.Instance.DgnlibTempaltePath + "\\" + tunnelMBModel.CarpalArmType;
                            strAnchorPath = EBDSystem.Instance.DgnlibTempaltePath + "\\" + tunnelMBModel.AnchorType;
                        }
                    }

                    strCarpalArmName = Path.GetFileName(strCarpalArmName);
                }
                // zui is never changed, so Distance is set to zero here.
                colInfo.Distance = zui;
                colInfo.ColumnCode = catenaryModel.ColumnCode;
                colInfo.HangerNum = catenaryModel.HangingStringNum;
                colInfo.CatenaryType = catenaryModel.CatenaryType;
                colInfo.ContactType = catenaryModel.ContactType;
                colInfo.CarrierType = catenaryModel.CarrierType;
                colInfo.ConnettionPoint = catenaryModel.ConnectionPoint;
                // An empty arm type leaves the path ending in a separator, so the file name is
                // empty and this block is skipped; otherwise Find takes the first shared cell
                // whose CellName equals it.
                if (!string.IsNullOrEmpty(strCarpalArmName))
                {
                    Element cell = cells.Find(x => x.CellName == strCarpalArmName);
                    // Centre anchorage arms carry one contact point P0 and six carrier points P1
                    // to P6.
                    if (catenaryModel.IsCentreAnchorage == "是")
                    {
                        colInfo.IsCentreAnchorage = catenaryModel.IsCentreAnchorage;
                        // A point read as the origin, within 0.001, is treated throughout as
                        // absent.
                        colInfo.ptContact1 = MSUtil.GetBasePointOfCellByCellName(cell, "P0");
                        colInfo.ptCarrier1 = MSUtil.GetBasePointOfCellByCellName(cell, "P1");
                        colInfo.ptCarrier2 = MSUtil.GetBasePointOfCellByCellName(cell, "P2");
                        colInfo.ptCarrier3 = MSUtil.GetBasePointOfCellByCellName(cell, "P3");
                        colInfo.ptCarrier4 = MSUtil.GetBasePointOfCellByCellName(cell, "P4");
                        colInfo.ptCarrier5 = MSUtil.GetBasePointOfCellByCellName(cell, "P5");
                        colInfo.ptCarrier6 = MSUtil.GetBasePointOfCellByCellName(cell, "P6");
                        if (MathUtility.DoubleEqual(colInfo.ptContact1.Distance(DPoint3d.Zero), 0, 0.001))
                        {
                            // The Contains check keeps a message already in texts from being added
                            // again when the same arm drawing is met more than once.
                            var text = string.Format("腕臂图号{0}无定位点", strCarpalArmName);
                            if (!texts.Contains(text))
                            {
                                texts.Add(text);
                            }
                        }
                    }
                    else
                    {
                        // Other arms hold up to three groups of one contact and three carriers: P0
                        // to P3, P4 to P7 and P8 to P11.
                        colInfo.ptContact1 = MSUtil.GetBasePointOfCellByCellName(cell, "P0");
                        colInfo.ptCarrier1 = MSUtil.GetBasePointOfCellByCellName(cell, "P1");
                        colInfo.ptCarrier2 = MSUtil.GetBasePointOfCellByCellName(cell, "P2");
                        colInfo.ptCarrier3 = MSUtil.GetBasePointOfCellByCellName(cell, "P3");
                        colInfo.ptContact2 = MSUtil.GetBasePointOfCellByCellName(cell, "P4");
                        colInfo.ptCarrier4 = MSUtil.GetBasePointOfCellByCellName(cell, "P5");
                        colInfo.ptCarrier5 = MSUtil.GetBasePointOfCellByCellName(cell, "P6");
                        colInfo.ptCarrier6 = MSUtil.GetBasePointOfCellByCellName(cell, "P7");
                        colInfo.ptContact3 = MSUtil.GetBasePointOfCellByCellName(cell, "P8");
                        colInfo.ptCarrier7 = MSUtil.GetBasePointOfCellByCellName(cell, "P9");
                        colInfo.ptCarrier8 = MSUtil.GetBasePointOfCellByCellName(cell, "P10");
                        colInfo.ptCarrier9 = MSUtil.GetBasePointOfCellByCellName(cell, "P11");
                        // If P7 is absent the second group is treated as missing, and its contact
                        // and first two carriers are reset to the origin even if P4 to P6 were
                        // found.
                        if (MathUtility.DoubleEqual(colInfo.ptCarrier6.Distance(DPoint3d.Zero), 0, 0.001))
                        {
                            colInfo.ptContact2 = DPoint3d.Zero;
                            colInfo.ptCarrier4 = DPoint3d.Zero;
                            colInfo.ptCarrier5 = DPoint3d.Zero;
                        }

                        if (MathUtility.DoubleEqual(colInfo.ptContact1.Distance(DPoint3d.Zero), 0, 0.001))
                        {
                            var text = string.Format("腕臂图号{0}无定位点", strCarpalArmName);
                            if (!texts.Contains(text))
                            {
                                texts.Add(text);
                            }
                        }
                    }
                }

                //计算下锚的模型中的定位点信息
                strAnchorName = Path.GetFileName(strAnchorPath);
                // As with the arm, an empty anchor type gives an empty file name and skips this
                // block.
                if (!string.IsNullOrEmpty(strAnchorName))
                {
                    Element cell = cells.Find(x => x.CellName == strAnchorName);
                    // Anchor cells supply two contact points P0 and P1 and two carrier points P2
                    // and P3; only P0 is checked for presence.
                    colInfo.ptAnchorContact1 = MSUtil.GetBasePointOfCellByCellName(cell, "P0");
                    colInfo.ptAnchorContact2 = MSUtil.GetBasePointOfCellByCellName(cell, "P1");
                    colInfo.ptAnchorCarrier1 = MSUtil.GetBasePointOfCellByCellName(cell, "P2");
                    colInfo.ptAnchorCarrier2 = MSUtil.GetBasePointOfCellByCellName(cell, "P3");

                    if (MathUtility.DoubleEqual(colInfo.ptAnchorContact1.Distance(DPoint3d.Zero), 0, 0.001))
                    {
                        var text = string.Format("下锚图号{0}无定位点", strAnchorName);
                        if (!texts.Contains(text))
                        {
                            texts.Add(text);
                        }
                    }
                }
            }
            return colInfo;
        }

        #endregion

        #endregion
    }
}

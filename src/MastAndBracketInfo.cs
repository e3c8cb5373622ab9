/*
 * Stores one column's mast and bracket data: contact and carrier locating points, column points
 * and suspension points as DPoint3d, plus wire and catenary types as strings. It has only
 * auto-properties and no logic. IsCentreAnchorage is a string rather than a bool, so its meaning
 * depends on the text callers store.
 */
using Bentley.GeometryNET;

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// 导线线型及参数存储
    /// </summary>
    public class MastAndBracketInfo
    {
        public MastAndBracketInfo() { }

        //综合柱编号
        public string ColumnCode { get; set; }

        //定位点体系坐标
        public double Distance { get; set; }

        //是否中心锚结
        public string IsCentreAnchorage { get; set; }

        //接触悬挂定位点横向位置
        public DPoint3d ptAnchorContact1 { get; set; }

        //接触悬挂定位点高度
        public DPoint3d ptAnchorContact2 { get; set; }

        //承力索定位点横向位置
        public DPoint3d ptAnchorCarrier1 { get; set; }

        //承力索定位点高度
        public DPoint3d ptAnchorCarrier2 { get; set; }

        //----支柱点坐标----------
        //支柱点横向位置
        public DPoint3d ptContact1 { get; set; }

        //接触悬挂支柱点高度
        public DPoint3d ptContact2 { get; set; }

        //第三横向位置点
        public DPoint3d ptContact3 { get; set; }

        //承力索支柱点横向位置
        public DPoint3d ptCarrier1 { get; set; }

        //承力索支柱点高度
        public DPoint3d ptCarrier2 { get; set; }

        //第三横向位置点
        public DPoint3d ptCarrier3 { get; set; }

        /// <summary>
        /// Carries no label; like every point here it holds whatever callers assign and keeps the
        /// default DPoint3d value otherwise.
        /// </summary>
        public DPoint3d ptCarrier4 { get; set; }

        public DPoint3d ptCarrier5 { get; set; }

        //----悬挂坐标---------
        //承力索连接点
        public DPoint3d ptCarrier6 { get; set; }

        //吊弦线位置点
        public DPoint3d ptCarrier7 { get; set; }

        //定位管线承力索侧连接点
        public DPoint3d ptCarrier8 { get; set; }

        //中心锚结线位置点
        public DPoint3d ptCarrier9 { get; set; }

        /// <summary>
        /// An int, so it reads 0 until set, which cannot be told apart from an explicit zero.
        /// </summary>
        public int HangerNum { get; set; }

        /// <summary>
        /// 链型悬挂
        /// </summary>
        public string CatenaryType { get; set; }

        /// <summary>
        /// 接触有类型
        /// </summary>
        public string ContactType { get; set; }

        /// <summary>
        /// 承力索类型
        /// </summary>
        public string CarrierType { get; set; }

        /// <summary>
        /// Unlike the point members this is a string, not a DPoint3d, and the name is used as
        /// spelled.
        /// </summary>
        public string ConnettionPoint { get; set; }
    }
}

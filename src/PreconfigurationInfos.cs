/*
 * Holds one column's preconfiguration results as plain data: a column code and three doubles. The
 * class has no behaviour, so the zero-when-absent rule in its comments depends entirely on the
 * code that fills and reads these values.
 */
namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// 预配文件导出——不同支柱高度下安装断面限界校验结果
    /// </summary>
    public class PreconfigurationInfos
    {
        /// <summary>
        /// 支柱号
        /// </summary>
        public string ColumnCode
        {
            get;
            set;
        }
        /// <summary>
        /// 用于中心锚结的L4（仅对于各个支柱高度不同的悬吊结构定位方式为预先平均定位的承力索结构有效）,无则当0处理
        /// </summary>
        public double L4
        {
            get;
            set;
        }
        /// <summary>
        /// 用于中心锚结的L5（仅对于各个支柱高度不同的悬吊结构定位方式为预先平均定位的承力索结构有效）,无则当0处理
        /// </summary>
        public double L5
        {
            get;
            set;
        }
        /// <summary>
        /// 中心柱处距离承力索最低点的距离（仅限于悬吊结构为预先平均，存在中心锚段的情况下）
        /// </summary>
        public double X11
        {
            get;
            set;
        }
    }
}

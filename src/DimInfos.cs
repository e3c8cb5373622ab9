using Bentley.GeometryNET;

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// 标注尺寸集
    /// </summary>
    public class DimInfos
    {
        /// <summary>
        /// 标注尺寸类型，1.跨距，2.高度，3.角度
        /// </summary>
        public int nType
        {
            // Coded as 1 for span, 2 for height, 3 for angle; no other values are defined here.
            get;
            set;
        }
        /// <summary>
        /// 支柱号
        /// </summary>
        public string ColumnCode
        {
            get;
            set;
        }
        /// <summary>
        /// 开始点
        /// </summary>
        public DPoint3d ptStart
        {
            get;
            set;
        }
        /// <summary>
        /// 结束点
        /// </summary>
        public DPoint3d ptEnd
        {
            get;
            set;
        }
        /// <summary>
        /// 距离
        /// </summary>
        public double dLength
        {
            // Distance shown by the dimension; whether it holds for a given type depends on the
            // caller.
            get;
            set;
        }
        /// <summary>
        /// 角度
        /// </summary>
        public double dAngle
        {
            // Used for angle dimensions, type 3; the unit is not fixed here.
            get;
            set;
        }
    }
}

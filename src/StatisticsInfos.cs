namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// Part count rows per pole; one pole can have many rows, one per part name and type.
    /// </summary>
    public class StatisticsInfos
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
        /// 构配件名称
        /// </summary>
        public string PartName
        {
            get;
            set;
        }
        /// <summary>
        /// 规格型号
        /// </summary>
        public string PartType
        {
            get;
            set;
        }
        /// <summary>
        /// 数量
        /// </summary>
        public int PartNum
        {
            get;
            set;
        }
    }
}

namespace milavan.BIMDesign.OCL
{
    /// <summary>
    /// 场景图必须的信息集（电力预配技术要求LH02010114-2031-E2.3.2附件1）
    /// </summary>
    public class SceneInfos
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
        /// 接触线高度差
        /// </summary>
        public double CantactHigh
        {
            get;
            set;
        }
        /// <summary>
        /// 导线支撑高度差
        /// </summary>
        public double a
        {
            get;
            set;
        }
        /// <summary>
        /// 道岔力矩臂
        /// </summary>
        public double Hs
        {
            get;
            set;
        }
        /// <summary>
        /// 力平衡力矩臂
        /// </summary>
        public double Hx
        {
            get;
            set;
        }
        /// <summary>
        /// 跨中弛度
        /// </summary>
        public double Xl
        {
            get;
            set;
        }
        /// <summary>
        /// 支柱高度
        /// </summary>
        public double H
        {
            get;
            set;
        }
    }
}

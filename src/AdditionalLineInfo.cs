/*
 * Holds one column's additional-line geometry: a column code, a locating-system distance, and
 * DPoint3d positions for the AF, PW, anchor, feeder and strengthening lines. It is a plain
 * property bag with no logic or validation, and callers both fill and read it.
 */
using Bentley.GeometryNET;

namespace milavan.BIMDesign.OCL
{
    public class AdditionalLineInfo
    {
        /// <summary>
        /// The constructor sets nothing, so ColumnCode stays null, Distance stays 0 and each point
        /// keeps the default DPoint3d value until assigned.
        /// </summary>
        public AdditionalLineInfo()
        { }

        //综合柱号
        public string ColumnCode { get; set; }

        //定位点体系坐标
        public double Distance { get; set; }

        //AF线1
        public DPoint3d ptAF1 { get; set; }

        //AF线2
        public DPoint3d ptAF2 { get; set; }

        //AF线3
        public DPoint3d ptAF3 { get; set; }

        //PW线1
        public DPoint3d ptPW1 { get; set; }

        //PW线2
        public DPoint3d ptPW2 { get; set; }

        //AF线1锚定
        public DPoint3d ptAnchorAF1 { get; set; }

        //AF线2锚定
        public DPoint3d ptAnchorAF2 { get; set; }

        //AF线3锚定
        public DPoint3d ptAnchorAF3 { get; set; }

        //AF线4锚定
        public DPoint3d ptAnchorAF4 { get; set; }

        //PW线1锚定
        public DPoint3d ptAnchorPW1 { get; set; }

        //PW线2锚定
        public DPoint3d ptAnchorPW2 { get; set; }

        //馈线1
        public DPoint3d ptFeedbackLine1 { get; set; }

        //馈线2
        public DPoint3d ptFeedbackLine2 { get; set; }

        //加强线
        public DPoint3d ptStrengtheningLine { get; set; }
    }
}

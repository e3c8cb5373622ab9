using System.Collections.Generic;
using Bentley.GeometryNET;

namespace milavan.BIMDesign.Model
{
    /// <summary>A column of an anchor section with its catenary (table ocl_catenary).</summary>
    public class OCLCatenaryModel : ModelBase
    {
        internal override string Table => "ocl_catenary";

        public List<OCLCatenaryModel> GetOCLCatenaryModel(string railPointCode) => GetList<OCLCatenaryModel>(railPointCode);

        public string RouteCode { get; set; }
        public string AnchorSectionCode { get; set; }
        public string ColumnCode { get; set; }
        public string CatenaryType { get; set; }
        public string ContactType { get; set; }
        public string CarrierType { get; set; }
        public string ConnectionPoint { get; set; }
        /// <summary>"是" when the column carries the section's centre anchorage.</summary>
        public string IsCentreAnchorage { get; set; }
        public int HangingStringNum { get; set; }
    }

    /// <summary>A column that the first additional line passes (table ocl_additional_line_one).</summary>
    public class OCLAdditionalLineModelOne : ModelBase
    {
        internal override string Table => "ocl_additional_line_one";

        public List<OCLAdditionalLineModelOne> GetOCLAdditionalLineModelOne(string railPointCode) => GetList<OCLAdditionalLineModelOne>(railPointCode);

        public string RouteCode { get; set; }
        public string AnchorSectionCode { get; set; }
        public string ColumnCode { get; set; }
        public string AdditionallineType { get; set; }
    }

    /// <summary>A column that the second additional line passes (table ocl_additional_line_two).</summary>
    public class OCLAdditionalLineModelTwo : ModelBase
    {
        internal override string Table => "ocl_additional_line_two";

        public List<OCLAdditionalLineModelTwo> GetOCLAdditionalLineModelTwo(string railPointCode) => GetList<OCLAdditionalLineModelTwo>(railPointCode);

        public string RouteCode { get; set; }
        public string AnchorSectionCode { get; set; }
        public string ColumnCode { get; set; }
        public string AdditionallineType { get; set; }
        public string CatenaryType { get; set; }
        public string AdditionalTwoType { get; set; }
    }

    /// <summary>The feeder symbols of a second additional line's anchor section, as placed in the model.</summary>
    public class OCLAdditionalLine2Model
    {
        public DPoint3d BackFeder1Pt { get; set; }
        public DPoint3d BackFeder2Pt { get; set; }
        public DPoint3d FrontFeederPt { get; set; }
        public DPoint3d TwoFeederPt { get; set; }
        public DPoint3d BackFeder1 { get; set; }
        public DPoint3d BackFeder2 { get; set; }
        public DPoint3d FrontFeeder { get; set; }
        public DPoint3d TwoFeeder { get; set; }
    }
}

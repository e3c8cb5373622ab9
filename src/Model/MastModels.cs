/*
 * Models of the mast tables, each reading a site's rows through ModelBase: a two-argument
 * constructor loads the single row for a rail point code and column code (hardbeam code for
 * OCLHardbeamModel), and each list method returns all of a site's rows in insertion order.
 * MastAndBracketModel differs from the rest by overriding Fill to copy the row into its
 * ocl_mast_bracket object. Its properties are then read-only views of that row, which can be
 * edited and saved with Update. The other models copy columns straight into their own settable
 * properties.
 */
using System.Collections.Generic;
using System.Data;
using milavan.BIMDesign.DB;

namespace milavan.BIMDesign.Model
{
    /// <summary>A mast outside tunnels: a view of its ocl_mast_bracket row.</summary>
    public class MastAndBracketModel : ModelBase
    {
        internal override string Table => "ocl_mast_bracket";

        /// <summary>
        /// GetModelBases builds one model per row through this parameterless constructor with
        /// Activator.CreateInstance, and the constructor itself reads nothing.
        /// </summary>
        public MastAndBracketModel() { }
        public MastAndBracketModel(string railPointCode, string columnCode) : base(railPointCode, columnCode) { }

        /// <summary>
        /// Without this override ModelBase would fill this object's own properties, which have no
        /// setters, so nothing would be copied. The base constructor can call this safely because
        /// C# runs the OCL_Mast_Bracket initializer before the base constructor body.
        /// </summary>
        internal override void Fill(DataRow row) => DbHelper.Fill(OCL_Mast_Bracket, row);
        public List<MastAndBracketModel> GetMastAndBracketModel(string railPointCode) => GetList<MastAndBracketModel>(railPointCode);

        /// <summary>The row itself: edit its fields and call Update() to save.</summary>
        public ocl_mast_bracket OCL_Mast_Bracket { get; } = new ocl_mast_bracket();
        /// <summary>The row was edited and the mast waits to be placed again.</summary>
        public bool Created => OCL_Mast_Bracket.is_modified == 1;

        /// <summary>
        /// These getters read the row live, so edits to OCL_Mast_Bracket appear here at once. When
        /// the constructor found no row, strings are null and numbers are 0.
        /// </summary>
        public string ColumnCode => OCL_Mast_Bracket.column_code;
        public string RouteCode => OCL_Mast_Bracket.route_code;
        public string CorrespondingRoute => OCL_Mast_Bracket.corresponding_route;
        public string Station => OCL_Mast_Bracket.station;
        public double Cx => OCL_Mast_Bracket.cx;
        public string BaseType => OCL_Mast_Bracket.base_type;
        public string ColumnType => OCL_Mast_Bracket.column_type;
        public double Distance => OCL_Mast_Bracket.distance;
        public string CarpalArmType => OCL_Mast_Bracket.carpal_arm_type;
        public string AdditionalLine1Type => OCL_Mast_Bracket.additional_line1_type;
        public double AdditionalLine1Distace => OCL_Mast_Bracket.additional_line1_distance;
        public string AdditionalLine2Type => OCL_Mast_Bracket.additional_line2_type;
        public double AdditionalLine2Distace => OCL_Mast_Bracket.additional_line2_distance;
        public string AnchorType => OCL_Mast_Bracket.anchor_type;
        public double AnchorDistance => OCL_Mast_Bracket.anchor_distance;
        public string AnchorDirection => OCL_Mast_Bracket.anchor_direction;
    }

    /// <summary>A mast inside a tunnel (table ocl_tunnel_mast_bracket).</summary>
    public class TunnelMastAndBracketModel : ModelBase
    {
        internal override string Table => "ocl_tunnel_mast_bracket";

        public TunnelMastAndBracketModel() { }
        public TunnelMastAndBracketModel(string railPointCode, string columnCode) : base(railPointCode, columnCode) { }

        public List<TunnelMastAndBracketModel> GetTunnelMastAndBracketModel(string railPointCode) => GetList<TunnelMastAndBracketModel>(railPointCode);

        /// <summary>
        /// SetDistance reads Station from this model when the mast has no ocl_mast_bracket row.
        /// </summary>
        public string ColumnCode { get; set; }
        public string CorrespondingRoute { get; set; }
        public string Station { get; set; }
        public double Cx { get; set; }
        public string ColumnType { get; set; }
        public double Distance { get; set; }
        public string CarpalArmType { get; set; }
        public string AdditionalLine1Type { get; set; }
        public string AdditionalLine2Type { get; set; }
        public string AnchorType { get; set; }
        public double AnchorDistance { get; set; }
        public string AnchorDirection { get; set; }
    }

    /// <summary>A mast of a hard beam (table ocl_hardbeam_mast_bracket).</summary>
    public class HardbeamMastAndBracketModel : ModelBase
    {
        internal override string Table => "ocl_hardbeam_mast_bracket";

        public HardbeamMastAndBracketModel() { }
        public HardbeamMastAndBracketModel(string railPointCode, string columnCode) : base(railPointCode, columnCode) { }

        public string ColumnCode { get; set; }
        public string HardbeamCode { get; set; }
        public string CarpalArmType { get; set; }
        public string AdditionalLine1Type { get; set; }
    }

    /// <summary>A hard beam (table ocl_hardbeam), keyed by hardbeam_code; ColumnCode1 is its first column.</summary>
    public class OCLHardbeamModel : ModelBase
    {
        internal override string Table => "ocl_hardbeam";

        /// <summary>
        /// Passing hardbeam_code as the key column selects the row by site and hard beam code
        /// instead of column_code.
        /// </summary>
        public OCLHardbeamModel(string railPointCode, string hardbeamCode) : base(railPointCode, hardbeamCode, "hardbeam_code") { }

        public string ColumnCode1 { get; set; }
    }
}

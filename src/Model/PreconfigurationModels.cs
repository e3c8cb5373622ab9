/*
 * Models of the cantilever preconfiguration tables, read through ModelBase so that each row
 * becomes one object with its columns copied to same-named properties, ignoring case and
 * underscores. Two tables are filtered by rail point code and the size table by project code.
 * SceneInfosModel.ARC links a column's survey values to its arrangement of parts in
 * ocl_cantilever_preconfiguration_arc.
 */
using System.Collections.Generic;

namespace milavan.BIMDesign.Model
{
    /// <summary>A column's cantilever preconfiguration lengths, mm (table ocl_preconfiguration_infos).</summary>
    public class PreconfigurationInfosModel : ModelBase
    {
        internal override string Table => "ocl_preconfiguration_infos";

        /// <summary>
        /// Returns the site's rows in the order they were added, and an unknown site yields an
        /// empty list.
        /// </summary>
        public List<PreconfigurationInfosModel> GetOCLPreconfigurationInfosModel(string railPointCode) => GetList<PreconfigurationInfosModel>(railPointCode);

        public string AnchorSectionCode { get; set; }
        public string ColumnCode { get; set; }
        /// <summary>
        /// A column named l1 or L_1 fills this property, since DbHelper.Fill drops underscores and
        /// case, while a NULL column leaves it at 0.
        /// </summary>
        public double L1 { get; set; }
        public double L2 { get; set; }
        public double L3 { get; set; }
        public double L4 { get; set; }
        public double L5 { get; set; }
        public double X1 { get; set; }
        public double X2 { get; set; }
        public double X3 { get; set; }
        public double X4 { get; set; }
        public double X5 { get; set; }
        public double X6 { get; set; }
        public double X7 { get; set; }
        public double X8 { get; set; }
        public double X9 { get; set; }
        public double X10 { get; set; }
        public double X11 { get; set; }
        /// <summary>Degrees.</summary>
        public double Alpha { get; set; }
    }

    /// <summary>Part sizes of one seat combination TYPE1..TYPE4, per project (table ocl_preconfiguration_size).</summary>
    public class PreconfigurationSizeModel : ModelBase
    {
        internal override string Table => "ocl_preconfiguration_size";
        /// <summary>
        /// This override makes both GetModelBases and the keyed ModelBase constructor filter on
        /// project_code instead of rail_point_code, so the list method takes a project code.
        /// </summary>
        internal override string SiteColumn => "project_code";

        public List<PreconfigurationSizeModel> GetPreconfigurationSizeModel(string projectCode) => GetList<PreconfigurationSizeModel>(projectCode);

        /// <summary>
        /// The four TYPE strings name the seat combination that the sizes below belong to, and
        /// those sizes are converted to double with the invariant culture.
        /// </summary>
        public string TYPE1 { get; set; }
        public string TYPE2 { get; set; }
        public string TYPE3 { get; set; }
        public string TYPE4 { get; set; }
        public double CBK { get; set; }
        public double SCLZG { get; set; }
        public double SCLZK { get; set; }
        public double SCLZSK { get; set; }
        public double SEJBK { get; set; }
        public double SEJBC { get; set; }
        public double SDDZC { get; set; }
        public double XDDZC { get; set; }
    }

    /// <summary>A column's site survey values, mm (table ocl_scene_infos); ARC names its ocl_cantilever_preconfiguration_arc row.</summary>
    public class SceneInfosModel : ModelBase
    {
        internal override string Table => "ocl_scene_infos";

        public List<SceneInfosModel> GetOCLSceneInfosModel(string railPointCode) => GetList<SceneInfosModel>(railPointCode);

        public string ColumnCode { get; set; }
        public string ARC { get; set; }
        public double L { get; set; }
        public double Beta { get; set; }
        public double Hj { get; set; }
        public double A { get; set; }
        public double Hs { get; set; }
        public double Hx { get; set; }
        public double H { get; set; }
        public double Xl { get; set; }
        public double Cx { get; set; }
        public double Hc { get; set; }
    }
}

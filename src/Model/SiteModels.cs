using System.Data;
using milavan.BIMDesign.DB;

namespace milavan.BIMDesign.Model
{
    /// <summary>A tunnel of the site between two stations (table tunnel).</summary>
    public class TunnelModel : ModelBase
    {
        internal override string Table => "tunnel";

        public string StartStation { get; set; }
        public string EndStation { get; set; }
    }

    /// <summary>A route of the site: its route row; Name is its alignment's name.</summary>
    public class RouteModel : ModelBase
    {
        internal override string Table => "route";
        internal override void Fill(DataRow row) => DbHelper.Fill(Route, row);

        public route Route { get; } = new route();
        public string Name => Route.route_name;
    }

    /// <summary>
    /// One anchor section to lay out by QuickEnterDatas (table ocl_quick_place): its route, its
    /// stations and the template draw numbers of its start, middle and end masts.
    /// </summary>
    public class OCLQuickPlaceModel : ModelBase
    {
        internal override string Table => "ocl_quick_place";

        public string RailPointCode { get; set; }
        public string AnchorCode { get; set; }
        public string CorrespondingRoute { get; set; }
        public string StartStation { get; set; }
        public string EndStation { get; set; }
        public string StartAnchorDrawNo { get; set; }
        public string StartAnchorDrawnoTunnel { get; set; }
        public string MidtAnchorDrawNo { get; set; }
        public string MidAnchorDrawnoTunnel { get; set; }
        public string EndAnchorDrawNo { get; set; }
        public string EndAnchorDrawnoTunnel { get; set; }
    }
}

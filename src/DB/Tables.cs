using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace milavan.BIMDesign.DB
{
    /// <summary>A route (track) of a site; route_name is its alignment's name.</summary>
    public class route : TableRow
    {
        public string route_code, rail_point_code, route_name;

        public route() : base(nameof(route_code)) { }
        public bool Exists(string route_code) => RowExists(route_code);
        public void GetModel(string route_code) => Load(route_code);
    }

    /// <summary>
    /// A block of a route's plan, in running order (block_index): block_length metres, block_type
    /// "a" for an arc, block_direction "l"/"r" for the side it turns to.
    /// </summary>
    public class route_block : TableRow
    {
        public string route_code, block_type, block_direction;
        public int block_index;
        public double block_length;

        public route_block() : base(nameof(route_code), nameof(block_index)) { }

        /// <summary>The rows matching the given where-clause, in running order.</summary>
        public DataTable GetList(string whereSql) => DbHelper.Query("SELECT * FROM route_block WHERE " + whereSql + " ORDER BY block_index");
        public static List<route_block> GetList(DataTable rows) => rows.Rows.Cast<DataRow>().Select(r => DbHelper.Fill(new route_block(), r)).ToList();
    }

    /// <summary>A mast outside tunnels with its parts; the *_type columns are template-relative cell paths.</summary>
    public class ocl_mast_bracket : TableRow
    {
        public string rail_point_code, column_code, route_code, station, corresponding_route, base_type, column_type,
            carpal_arm_type, additional_line1_type, additional_line2_type, anchor_type, anchor_direction, disconnector_type;
        public double cx, distance, additional_line1_distance, additional_line2_distance, anchor_distance;
        /// <summary>1 when the row was edited and its mast waits to be placed again.</summary>
        public int is_modified;

        public ocl_mast_bracket() : base(nameof(rail_point_code), nameof(column_code)) { }
        public bool Exists(string rail_point_code, string column_code) => RowExists(rail_point_code, column_code);
    }

    /// <summary>A mast inside a tunnel with its parts.</summary>
    public class ocl_tunnel_mast_bracket : TableRow
    {
        public string rail_point_code, column_code, route_code, station, corresponding_route, column_type,
            carpal_arm_type, additional_line1_type, additional_line2_type, anchor_type, anchor_direction;
        public double cx, distance, anchor_distance;

        public ocl_tunnel_mast_bracket() : base(nameof(rail_point_code), nameof(column_code)) { }
        public bool Exists(string rail_point_code, string column_code) => RowExists(rail_point_code, column_code);
    }

    /// <summary>A column of an anchor section with its catenary.</summary>
    public class ocl_catenary : TableRow
    {
        public string rail_point_code, route_code, anchor_section_code, column_code, catenary_type, contact_type,
            carrier_type, connection_point, is_centre_anchorage;
        public int hanging_string_num;

        public ocl_catenary() : base(nameof(rail_point_code), nameof(anchor_section_code), nameof(column_code)) { }
        public bool Exists(string rail_point_code, string anchor_section_code, string column_code) => RowExists(rail_point_code, anchor_section_code, column_code);
    }

    /// <summary>The parts (cell names in 腕臂零配件.dgnlib) of one cantilever arrangement.</summary>
    public class ocl_cantilever_preconfiguration_arc : TableRow
    {
        public string arc, positive_or_negative, bushing_seat_type, carrier_seat_type, upper_wrist_seat_type,
            lower_wrist_seat_type, Insulator_type, cantilever_support_clip_type, sleeve_ears_ype, position_support_clip_type,
            rotating_ears_type, hand_line_position_hook_type, positioner_seat_type, windproof_stay_wire_locating_ring_type, locator_type;

        public ocl_cantilever_preconfiguration_arc() : base(nameof(arc)) { }
        public void GetModel(string arc) => Load(arc);
    }
}

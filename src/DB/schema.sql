-- Schema of the EBD project database (SQLite), applied when the database file is missing.
-- Stations are strings like K1+234.500; lengths and offsets in metres unless a model says mm.
-- Numbers are DOUBLE (REAL affinity): Mono.Data.Sqlite reads a column declared REAL as a float.

CREATE TABLE project(project_code TEXT PRIMARY KEY, project_name TEXT);
CREATE TABLE rail_point(rail_point_code TEXT PRIMARY KEY, project_code TEXT, rail_point_name TEXT, folder TEXT);
CREATE TABLE nav_file(file_code TEXT PRIMARY KEY, rail_point_code TEXT, civil_type TEXT, file_name TEXT, full_path TEXT);

CREATE TABLE route(route_code TEXT PRIMARY KEY, rail_point_code TEXT, route_name TEXT);
CREATE TABLE route_block(route_code TEXT, block_index INTEGER, block_type TEXT, block_direction TEXT, block_length DOUBLE,
    PRIMARY KEY(route_code, block_index));
CREATE TABLE tunnel(tunnel_code TEXT PRIMARY KEY, rail_point_code TEXT, route_code TEXT, start_station TEXT, end_station TEXT);

CREATE TABLE ocl_quick_place(rail_point_code TEXT, anchor_code TEXT, corresponding_route TEXT, start_station TEXT, end_station TEXT,
    start_anchor_draw_no TEXT, start_anchor_drawno_tunnel TEXT, midt_anchor_draw_no TEXT, mid_anchor_drawno_tunnel TEXT,
    end_anchor_draw_no TEXT, end_anchor_drawno_tunnel TEXT,
    PRIMARY KEY(rail_point_code, anchor_code));

CREATE TABLE ocl_mast_bracket(rail_point_code TEXT, column_code TEXT, route_code TEXT, station TEXT, corresponding_route TEXT,
    cx DOUBLE, base_type TEXT, column_type TEXT, distance DOUBLE, carpal_arm_type TEXT,
    additional_line1_type TEXT, additional_line1_distance DOUBLE, additional_line2_type TEXT, additional_line2_distance DOUBLE,
    anchor_type TEXT, anchor_distance DOUBLE, anchor_direction TEXT, disconnector_type TEXT, is_modified INTEGER DEFAULT 0,
    PRIMARY KEY(rail_point_code, column_code));
CREATE TABLE ocl_tunnel_mast_bracket(rail_point_code TEXT, column_code TEXT, route_code TEXT, station TEXT, corresponding_route TEXT,
    cx DOUBLE, column_type TEXT, distance DOUBLE, carpal_arm_type TEXT, additional_line1_type TEXT, additional_line2_type TEXT,
    anchor_type TEXT, anchor_distance DOUBLE, anchor_direction TEXT,
    PRIMARY KEY(rail_point_code, column_code));
CREATE TABLE ocl_hardbeam(rail_point_code TEXT, hardbeam_code TEXT, column_code1 TEXT,
    PRIMARY KEY(rail_point_code, hardbeam_code));
CREATE TABLE ocl_hardbeam_mast_bracket(rail_point_code TEXT, column_code TEXT, hardbeam_code TEXT, carpal_arm_type TEXT,
    additional_line1_type TEXT,
    PRIMARY KEY(rail_point_code, column_code));

CREATE TABLE ocl_catenary(rail_point_code TEXT, route_code TEXT, anchor_section_code TEXT, column_code TEXT, catenary_type TEXT,
    contact_type TEXT, carrier_type TEXT, connection_point TEXT, is_centre_anchorage TEXT, hanging_string_num INTEGER,
    PRIMARY KEY(rail_point_code, anchor_section_code, column_code));
CREATE TABLE ocl_additional_line_one(rail_point_code TEXT, route_code TEXT, anchor_section_code TEXT, column_code TEXT,
    additionalline_type TEXT,
    PRIMARY KEY(rail_point_code, anchor_section_code, column_code));
CREATE TABLE ocl_additional_line_two(rail_point_code TEXT, route_code TEXT, anchor_section_code TEXT, column_code TEXT,
    additionalline_type TEXT, catenary_type TEXT, additional_two_type TEXT,
    PRIMARY KEY(rail_point_code, anchor_section_code, column_code));

-- Cantilever preconfiguration: lengths in mm, Alpha in degrees.
CREATE TABLE ocl_preconfiguration_infos(rail_point_code TEXT, anchor_section_code TEXT, column_code TEXT,
    l1 DOUBLE, l2 DOUBLE, l3 DOUBLE, l4 DOUBLE, l5 DOUBLE, x1 DOUBLE, x2 DOUBLE, x3 DOUBLE, x4 DOUBLE, x5 DOUBLE, x6 DOUBLE, x7 DOUBLE, x8 DOUBLE,
    x9 DOUBLE, x10 DOUBLE, x11 DOUBLE, alpha DOUBLE,
    PRIMARY KEY(rail_point_code, column_code));
CREATE TABLE ocl_scene_infos(rail_point_code TEXT, column_code TEXT, arc TEXT,
    l DOUBLE, beta DOUBLE, hj DOUBLE, a DOUBLE, hs DOUBLE, hx DOUBLE, h DOUBLE, xl DOUBLE, cx DOUBLE, hc DOUBLE,
    PRIMARY KEY(rail_point_code, column_code));
CREATE TABLE ocl_cantilever_preconfiguration_arc(arc TEXT PRIMARY KEY, positive_or_negative TEXT,
    bushing_seat_type TEXT, carrier_seat_type TEXT, upper_wrist_seat_type TEXT, lower_wrist_seat_type TEXT, insulator_type TEXT,
    cantilever_support_clip_type TEXT, sleeve_ears_ype TEXT, position_support_clip_type TEXT, rotating_ears_type TEXT,
    hand_line_position_hook_type TEXT, positioner_seat_type TEXT, windproof_stay_wire_locating_ring_type TEXT, locator_type TEXT);
CREATE TABLE ocl_preconfiguration_size(project_code TEXT, type1 TEXT, type2 TEXT, type3 TEXT, type4 TEXT,
    cbk DOUBLE, sclzg DOUBLE, sclzk DOUBLE, sclzsk DOUBLE, sejbk DOUBLE, sejbc DOUBLE, sddzc DOUBLE, xddzc DOUBLE,
    PRIMARY KEY(project_code, type1, type2, type3, type4));

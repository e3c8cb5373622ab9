-- Cantilever preconfiguration of the masts 1, 3, 5, 7 of 正线1 (anchor section YP1): mm and degrees.
-- The masts stand 3.1 m left of the track; the stagger alternates: 1 and 5 pull the wire 300 mm away
-- from the mast (正定位, positioning tube hung from the carrier seat), 3 and 7 towards it (反定位, tube
-- braced from the lower pipe, X6). The lengths fit the angles that the job works out from the scene rows.

-- arc, positive_or_negative, bushing_seat_type, carrier_seat_type, upper_wrist_seat_type, lower_wrist_seat_type,
-- insulator_type, cantilever_support_clip_type, sleeve_ears_ype, position_support_clip_type, rotating_ears_type,
-- hand_line_position_hook_type, positioner_seat_type, windproof_stay_wire_locating_ring_type, locator_type
INSERT INTO ocl_cantilever_preconfiguration_arc VALUES
('正定位-70', '正', '套管双耳 70', '承力索座 70', '腕臂底座', '腕臂底座', '棒式绝缘子 QBN2-25', '腕臂支撑连接器 70', '套管单耳 42',
 '定位支撑连接器 55', '定位环转动耳 55', '定位管吊线钩 55', '定位支座 55', '防风拉线定位环 55', '定位器 TJ-1200'),
('反定位-70', '反', '套管双耳 70', '承力索座 70', '腕臂底座', '腕臂底座', '棒式绝缘子 QBN2-25', '腕臂支撑连接器 70', '套管单耳 42',
 '定位支撑连接器 55', '定位环转动耳 55', '定位管吊线钩 55', '定位支座 55', '防风拉线定位环 55', '定位器 TJ-1200');

-- project_code, type1 (bushing seat), type2 (carrier seat), type3 (upper base), type4 (lower base), cbk (half the
-- superelevation base), sclzg (carrier groove above the pipe), sclzk (carrier seat width), sclzsk (groove spacing),
-- sejbk, sejbc (bushing pin along / below the pipe), sddzc, xddzc (upper / lower base length)
INSERT INTO ocl_preconfiguration_size VALUES
('P01', '套管双耳 70', '承力索座 70', '腕臂底座', '腕臂底座', 750, 120, 100, 60, 40, 80, 150, 150);

-- rail_point_code, column_code, arc, l (span), beta (positioning tube, °), hj (contact wire height), a (stagger),
-- hs, hx (upper / lower base height), h (superelevation), xl (mast slope, ‰), cx (mast from the track), hc (carrier height)
INSERT INTO ocl_scene_infos VALUES
('S01', '1', '正定位-70', 50000, 4, 6000, -300, 7200, 5400, 0, 10, 3100, 7400),
('S01', '3', '反定位-70', 50000, 4, 6000, 300, 7200, 5400, 0, 10, 3100, 7400),
('S01', '5', '正定位-70', 50000, 4, 6000, -300, 7200, 5400, 0, 10, 3100, 7400),
('S01', '7', '反定位-70', 50000, 4, 6000, 300, 7200, 5400, 0, 10, 3100, 7400);

-- rail_point_code, anchor_section_code, column_code, l1, l2, l3 (upper, lower pipe, positioning tube), l4, l5,
-- x1..x10 (parts along the pipes: x1-x3 upper, x4-x7 lower, x8-x10 tube), x11, alpha (locator, °)
INSERT INTO ocl_preconfiguration_infos VALUES
('S01', 'YP1', '1', 2812, 2847, 1676, 0, 0, 450, 2200, 2512, 1092, 646, 0, 2727, 1526, 403, 994, 0, 10),
('S01', 'YP1', '3', 2153, 2434, 2314, 0, 0, 450, 1700, 1853, 1203, 719, 1750, 2314, 1664, 2164, 1573, 0, 10),
('S01', 'YP1', '5', 2812, 2847, 1676, 0, 0, 450, 2200, 2512, 1092, 646, 0, 2727, 1526, 403, 994, 0, 10),
('S01', 'YP1', '7', 2153, 2434, 2314, 0, 0, 450, 1700, 1853, 1203, 719, 1750, 2314, 1664, 2164, 1573, 0, 10);

-- The quick place rows (EBDOCLCmd QuickEnterDatas): one per anchor section, each route's in running order. The
-- drawing numbers name the tables in Templates\腕臂安装图 (锚段关节 = joints, 中间柱 = middle masts; -S = in a tunnel).
-- On 正线1 the first section ends inside tunnel TN1 (K10+300..K10+380), so its end joint is MJ-S01 and its last
-- mast stands in the tunnel; the second runs out of the tunnel over the curve (K10+400..K10+606, a left-hand
-- curve: 正线1 on its inner side, 正线2 on its outer side).
-- rail_point_code, anchor_code, corresponding_route, start_station, end_station, start_anchor_draw_no,
-- start_anchor_drawno_tunnel, midt_anchor_draw_no, mid_anchor_drawno_tunnel, end_anchor_draw_no, end_anchor_drawno_tunnel
INSERT INTO ocl_quick_place VALUES
('S01', 'MD1-1', '正线1', 'K10+000.000', 'K10+370.000', 'MJ-01', 'MJ-S01', 'ZJ-01', 'ZJ-S01', 'MJ-02', 'MJ-S01'),
('S01', 'MD1-2', '正线1', 'K10+370.000', 'K10+900.000', 'MJ-01', 'MJ-S01', 'ZJ-01', 'ZJ-S01', 'MJ-02', 'MJ-S01'),
('S01', 'MD2-1', '正线2', 'K10+000.000', 'K10+300.000', 'MJ-01', 'MJ-S01', 'ZJ-01', 'ZJ-S01', 'MJ-02', 'MJ-S01'),
('S01', 'MD2-2', '正线2', 'K10+300.000', 'K10+900.000', 'MJ-01', 'MJ-S01', 'ZJ-01', 'ZJ-S01', 'MJ-02', 'MJ-S01');

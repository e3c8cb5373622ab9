-- The catenary of the sample: anchor sections over the masts (dropper count per span = the row of the
-- span's first mast), a centre anchorage at mast 3 and an elastic support at mast 5, and the
-- additional lines (kind one AF01 on 正线1, kind two HL01 on 正线2).
-- rail_point_code, route_code, anchor_section_code, column_code, catenary_type, contact_type, carrier_type,
-- connection_point, is_centre_anchorage, hanging_string_num
INSERT INTO ocl_catenary VALUES
('S01', 'R01', 'MD01', '1', '简单', 'CTMH120', 'JTMH95', NULL, '否', 5),
('S01', 'R01', 'MD01', '3', '简单', 'CTMH120', 'JTMH95', NULL, '是', 5),
('S01', 'R01', 'MD01', '5', '弹性', 'CTMH120', 'JTMH95', NULL, '否', 5),
('S01', 'R01', 'MD01', '7', '简单', 'CTMH120', 'JTMH95', NULL, '否', 5),
('S01', 'R01', 'MD02', 'T301', '简单', 'CTMH120', 'JTMH95', NULL, '否', 4),
('S01', 'R01', 'MD02', 'T303', '简单', 'CTMH120', 'JTMH95', NULL, '否', 4),
('S01', 'R02', 'MD03', '2', '简单', 'CTMH120', 'JTMH95', NULL, '否', 6),
('S01', 'R02', 'MD03', '4', '简单', 'CTMH120', 'JTMH95', NULL, '否', 4),
('S01', 'R02', 'MD03', '6', '简单', 'CTMH120', 'JTMH95', NULL, '否', 4);

-- rail_point_code, route_code, anchor_section_code, column_code, additionalline_type
INSERT INTO ocl_additional_line_one VALUES
('S01', 'R01', 'AF01', '1', 'LBGLJ-185'), ('S01', 'R01', 'AF01', '3', 'LBGLJ-185'),
('S01', 'R01', 'AF01', '5', 'LBGLJ-185'), ('S01', 'R01', 'AF01', '7', 'LBGLJ-185');
-- ..., additionalline_type, catenary_type, additional_two_type
INSERT INTO ocl_additional_line_two VALUES
('S01', 'R02', 'HL01', '2', 'LBGLJ-240', '简单', '馈线'), ('S01', 'R02', 'HL01', '4', 'LBGLJ-240', '简单', '馈线'),
('S01', 'R02', 'HL01', '6', 'LBGLJ-240', '简单', '馈线');

-- A second site, the station 示例车站 on 正线1 (K10+650..K10+750) in the same design file, for the
-- station commands (set the active site to S02). Its masts' column type names the mast height in
-- the mast type's own library, as station masts do.
INSERT INTO rail_point VALUES('S02', 'P01', '示例车站', '');
INSERT INTO nav_file VALUES('S02-接触网-OCL', 'S02', 'OverheadLine', 'OCL.dgn', 'OCL.dgn');
INSERT INTO route VALUES('R11', 'S02', '正线1');
INSERT INTO ocl_mast_bracket VALUES
('S02', 'Z1', 'R11', 'K10+650.000', '正线1', -3.1, '隧外区间接触网族库文件\1、基础及拉线\隧外基础及拉线.dgnlib\JC1', '站场接触网族库文件\2、支柱\GH240.dgnlib\9', 6.7,
 '隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB1', '隧外区间接触网族库文件\4、附加导线\附加导线肩架.dgnlib\FJ1', 8.0, NULL, 0, '隧外区间接触网族库文件\5、接触悬挂\补偿装置\通化(2016)1302-XI.dgnlib\XM1', 6.0, '起锚', '', 0),
('S02', 'Z3', 'R11', 'K10+700.000', '正线1', -3.1, '隧外区间接触网族库文件\1、基础及拉线\隧外基础及拉线.dgnlib\JC1', '站场接触网族库文件\2、支柱\GH240.dgnlib\9', 6.7,
 '隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB1', '隧外区间接触网族库文件\4、附加导线\附加导线肩架.dgnlib\FJ1', 8.0, NULL, 0, NULL, 0, NULL, '', 0),
('S02', 'Z5', 'R11', 'K10+750.000', '正线1', -3.1, '隧外区间接触网族库文件\1、基础及拉线\隧外基础及拉线.dgnlib\JC1', '站场接触网族库文件\2、支柱\GH240.dgnlib\9', 6.7,
 '隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB1', '隧外区间接触网族库文件\4、附加导线\附加导线肩架.dgnlib\FJ1', 8.0, NULL, 0, '隧外区间接触网族库文件\5、接触悬挂\补偿装置\通化(2016)1302-XI.dgnlib\XM1', 6.0, '落锚', '', 0);
INSERT INTO ocl_catenary VALUES
('S02', 'R11', 'ZMD01', 'Z1', '简单', 'CTMH120', 'JTMH95', NULL, '否', 5),
('S02', 'R11', 'ZMD01', 'Z3', '简单', 'CTMH120', 'JTMH95', NULL, '否', 5),
('S02', 'R11', 'ZMD01', 'Z5', '简单', 'CTMH120', 'JTMH95', NULL, '否', 5);
INSERT INTO ocl_additional_line_one VALUES
('S02', 'R11', 'ZAF01', 'Z1', 'LBGLJ-185'), ('S02', 'R11', 'ZAF01', 'Z3', 'LBGLJ-185'), ('S02', 'R11', 'ZAF01', 'Z5', 'LBGLJ-185');

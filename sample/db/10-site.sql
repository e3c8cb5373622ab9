-- The sample project: one site with two routes' alignments (正线2 is the right-hand track), a
-- tunnel on 正线1, and the masts outside and inside the tunnel.
INSERT INTO project VALUES('P01', '示例铁路');
INSERT INTO rail_point VALUES('S01', 'P01', '示例区间', '');
INSERT INTO nav_file VALUES('S01-接触网-OCL', 'S01', 'OverheadLine', 'OCL.dgn', 'OCL.dgn');
INSERT INTO route VALUES('R01', 'S01', '正线1');
INSERT INTO route VALUES('R02', 'S01', '正线2');
INSERT INTO route_block VALUES('R01', 1, 'z', '', 400), ('R01', 2, 'a', 'l', 206.2), ('R01', 3, 'z', '', 305.9);
INSERT INTO route_block VALUES('R02', 1, 'z', '', 400), ('R02', 2, 'a', 'l', 206.9), ('R02', 3, 'z', '', 306.2);
INSERT INTO tunnel VALUES('TN1', 'S01', 'R01', 'K10+300.000', 'K10+380.000');

-- rail_point_code, column_code, route_code, station, corresponding_route, cx, base_type, column_type, distance,
-- carpal_arm_type, additional_line1_type, additional_line1_distance, additional_line2_type, additional_line2_distance,
-- anchor_type, anchor_distance, anchor_direction, disconnector_type, is_modified
INSERT INTO ocl_mast_bracket VALUES
('S01', '1', 'R01', 'K10+050.000', '正线1', -3.1, '隧外区间接触网族库文件\1、基础及拉线\隧外基础及拉线.dgnlib\JC1', '隧外区间接触网族库文件\2、支吊柱\隧外支柱.dgnlib\GH240\9', 6.7,
 '隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB1', '隧外区间接触网族库文件\4、附加导线\附加导线肩架.dgnlib\FJ1', 8.0, NULL, 0, '隧外区间接触网族库文件\5、接触悬挂\补偿装置\通化(2016)1302-XI.dgnlib\XM1', 6.0, '起锚', '', 0),
('S01', '3', 'R01', 'K10+100.000', '正线1', -3.1, '隧外区间接触网族库文件\1、基础及拉线\隧外基础及拉线.dgnlib\JC1', '隧外区间接触网族库文件\2、支吊柱\隧外支柱.dgnlib\GH240\9', 6.7,
 '隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB1', '隧外区间接触网族库文件\4、附加导线\附加导线肩架.dgnlib\FJ1', 8.0, NULL, 0, NULL, 0, NULL, '', 0),
('S01', '5', 'R01', 'K10+150.000', '正线1', -3.1, '隧外区间接触网族库文件\1、基础及拉线\隧外基础及拉线.dgnlib\JC1', '隧外区间接触网族库文件\2、支吊柱\隧外支柱.dgnlib\GH240\9', 6.7,
 '隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB1', '隧外区间接触网族库文件\4、附加导线\附加导线肩架.dgnlib\FJ1', 8.0, NULL, 0, NULL, 0, NULL, '', 0),
('S01', '7', 'R01', 'K10+200.000', '正线1', -3.1, '隧外区间接触网族库文件\1、基础及拉线\隧外基础及拉线.dgnlib\JC1', '隧外区间接触网族库文件\2、支吊柱\隧外支柱.dgnlib\GH240\9', 6.7,
 '隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB1', '隧外区间接触网族库文件\4、附加导线\附加导线肩架.dgnlib\FJ1', 8.0, NULL, 0, '隧外区间接触网族库文件\5、接触悬挂\补偿装置\通化(2016)1302-XI.dgnlib\XM1', 6.0, '落锚', '', 0),
('S01', '2', 'R02', 'K10+050.000', '正线2', 3.1, '隧外区间接触网族库文件\1、基础及拉线\隧外基础及拉线.dgnlib\JC1', '隧外区间接触网族库文件\2、支吊柱\隧外支柱.dgnlib\GH240\9', 6.7,
 '隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB1', NULL, 0, '隧外区间接触网族库文件\4、附加导线\附加导线肩架.dgnlib\FJ2', 7.6, '隧外区间接触网族库文件\5、接触悬挂\补偿装置\通化(2016)1302-XI.dgnlib\XM1', 6.0, '起锚', '', 0),
('S01', '4', 'R02', 'K10+100.000', '正线2', 3.1, '隧外区间接触网族库文件\1、基础及拉线\隧外基础及拉线.dgnlib\JC1', '隧外区间接触网族库文件\2、支吊柱\隧外支柱.dgnlib\GH240\9', 6.7,
 '隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB1', NULL, 0, '隧外区间接触网族库文件\4、附加导线\附加导线肩架.dgnlib\FJ2', 7.6, NULL, 0, NULL, '', 0),
('S01', '6', 'R02', 'K10+150.000', '正线2', 3.1, '隧外区间接触网族库文件\1、基础及拉线\隧外基础及拉线.dgnlib\JC1', '隧外区间接触网族库文件\2、支吊柱\隧外支柱.dgnlib\GH240\9', 6.7,
 '隧外区间接触网族库文件\3、腕臂\通化(2016)-腕臂.dgnlib\WB1', NULL, 0, '隧外区间接触网族库文件\4、附加导线\附加导线肩架.dgnlib\FJ2', 7.6, '隧外区间接触网族库文件\5、接触悬挂\补偿装置\通化(2016)1302-XI.dgnlib\XM1', 6.0, '落锚', '', 0);

-- rail_point_code, column_code, route_code, station, corresponding_route, cx, column_type, distance, carpal_arm_type,
-- additional_line1_type, additional_line2_type, anchor_type, anchor_distance, anchor_direction
INSERT INTO ocl_tunnel_mast_bracket VALUES
('S01', 'T301', 'R01', 'K10+320.000', '正线1', 2.8, '隧内区间接触网族库文件\2、支吊柱\隧内吊柱.dgnlib\SD1', 6.5, '隧内区间接触网族库文件\3、腕臂\隧内腕臂.dgnlib\SWB1', NULL, NULL, NULL, 0, NULL),
('S01', 'T303', 'R01', 'K10+360.000', '正线1', 2.8, '隧内区间接触网族库文件\2、支吊柱\隧内吊柱.dgnlib\SD1', 6.5, '隧内区间接触网族库文件\3、腕臂\隧内腕臂.dgnlib\SWB1', NULL, NULL, '隧内区间接触网族库文件\5、接触悬挂\补偿装置\隧内补偿装置.dgnlib\SXM1', 6.2, '落锚');

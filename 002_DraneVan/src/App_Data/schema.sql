-- DraneVan site schema (MariaDB). The code writes and compares every value as a string.
SET NAMES utf8mb4;

CREATE TABLE user (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  user_account VARCHAR(255), user_name VARCHAR(255), pswd VARCHAR(255), ORG_ID VARCHAR(255),
  phoneNo VARCHAR(255), regDateTime VARCHAR(255), loginflag VARCHAR(255), logintime VARCHAR(255),
  role VARCHAR(255), authority VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE loginrecord (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  user_id VARCHAR(255), login_DateTime VARCHAR(255), IP VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE organization (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  ORG_ID VARCHAR(255), ORG_NAME VARCHAR(255), ORG_PARENT_ID VARCHAR(255), ORG_TYPE VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE system_menu (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  Menu_ID VARCHAR(255), Menu_Name VARCHAR(255), Menu_URL VARCHAR(255), Parent_ID VARCHAR(255),
  showorder INT, iconCls VARCHAR(255), MDJG VARCHAR(255), CSJG VARCHAR(255), BNJG VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE field_name (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  field_text VARCHAR(255), field_name VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE jld (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  JLD_Name VARCHAR(255), ORG_ID VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE jldpar (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  JLD_ID VARCHAR(255), GNMK VARCHAR(255), Par VARCHAR(4000)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE gsc (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  SRJ VARCHAR(255), CPH VARCHAR(255), ORG_ID VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE buy_detail (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  USER_ID VARCHAR(255), ORG_ID VARCHAR(255), ORDER_ID VARCHAR(255), payFlag VARCHAR(255),
  Menu_ID VARCHAR(255), Menu_Name VARCHAR(255), Buy_Type VARCHAR(255), Buy_Num VARCHAR(255),
  MDJG VARCHAR(255), CSJG VARCHAR(255), BNJG VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE buy_total (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  USER_ID VARCHAR(255), ORG_ID VARCHAR(255), Menu_ID VARCHAR(255), Buy_Type VARCHAR(255),
  endDate VARCHAR(255), remaintimes VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE message (
  ID INT AUTO_INCREMENT PRIMARY KEY,
  user_Name VARCHAR(255), ly_content VARCHAR(4000), ly_date VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- Menu tree: groups under M00, the system pages under M10; the functions for sale carry prices.
INSERT INTO system_menu (Menu_ID, Menu_Name, Menu_URL, Parent_ID, showorder, iconCls, MDJG, CSJG, BNJG) VALUES
('M01', '流量计算', '', 'M00', '1', '', '', '', ''),
('M0101', '孔板流量计算', 'Pages/A_FLowCal/orifice.aspx', 'M01', '11', '', '2000', '2', '600'),
('M0102', '临界流喷嘴流量计算', 'Pages/A_FLowCal/pzCal.aspx', 'M01', '12', '', '2000', '2', '600'),
('M0103', '速度式流量计流量计算', 'Pages/A_FLowCal/suduCal.aspx', 'M01', '13', '', '2000', '2', '600'),
('M0104', '计量点管理', 'Pages/A_FLowCal/JLD_GL.aspx', 'M01', '14', '', '500', '1', '150'),
('M02', '压缩因子', '', 'M00', '2', '', '', '', ''),
('M0201', '压缩因子计算', 'Pages/B_YSYZ/Z_singleCal.aspx', 'M02', '21', '', '1000', '1', '300'),
('M0202', '压缩因子表', 'Pages/B_YSYZ/Z_Table_Cal.aspx', 'M02', '22', '', '1000', '1', '300'),
('M03', '参数计算', '', 'M00', '3', '', '', '', ''),
('M0301', '焓值计算', 'Pages/C_CSJS/Htl_cal.aspx', 'M03', '31', '', '1000', '1', '300'),
('M0302', '气体参数计算', 'Pages/C_CSJS/QT_cal.aspx', 'M03', '32', '', '1000', '1', '300'),
('M0303', '差压计算', 'Pages/C_CSJS/Cxh_Cal.aspx', 'M03', '33', '', '1000', '1', '300'),
('M0304', '密度计算', 'Pages/C_CSJS/md_Cal.aspx', 'M03', '34', '', '1000', '1', '300'),
('M0305', '音速计算', 'Pages/C_CSJS/SOS_cal.aspx', 'M03', '35', '', '1000', '1', '300'),
('M0306', '标准节流件计算', 'Pages/C_CSJS/bzjx_cal.aspx', 'M03', '36', '', '1000', '1', '300'),
('M0307', '热值计算', 'Pages/C_CSJS/RZ_Cal.aspx', 'M03', '37', '', '1000', '1', '300'),
('M04', 'CNG', '', 'M00', '4', '', '', '', ''),
('M0401', '储气瓶管理', 'Pages/D_CNG/GSC_GL.aspx', 'M04', '41', '', '500', '1', '150'),
('M0402', '储气瓶体积计算', 'Pages/D_CNG/Gsc_Cal.aspx', 'M04', '42', '', '1000', '1', '300'),
('M0403', '装卸车计算', 'Pages/D_CNG/zxc_cal.aspx', 'M04', '43', '', '1000', '1', '300'),
('M0404', '储气瓶体积表', 'Pages/D_CNG/gas_Table_Cal.aspx', 'M04', '44', '', '1000', '1', '300'),
('M05', '输气工艺计算', '', 'M00', '5', '', '', '', ''),
('M0501', '输气能力计算', 'Pages/E_SQGYJS/SQNL_Cal.aspx', 'M05', '51', '', '1000', '1', '300'),
('M10', '系统管理', '', 'M00', '10', '', '', '', ''),
('M1001', '留言板', 'Pages/Z_System/messagePad.aspx', 'M10', '101', '', '', '', ''),
('M1002', '菜单管理', 'Pages/Z_System/system_Menu.aspx', 'M10', '102', '', '', '', ''),
('M1003', '用户管理', 'Pages/Z_System/USER_GL.aspx', 'M10', '103', '', '', '', ''),
('M1004', '权限管理', 'Pages/Z_System/QX_GL.aspx', 'M10', '104', '', '', '', ''),
('M1005', '机构管理', 'Pages/Z_System/JG_GL.aspx', 'M10', '105', '', '', '', ''),
('M1006', '购买功能', 'Pages/Z_System/BUY_GN.aspx', 'M10', '106', '', '', '', ''),
('M1007', '价格查询', 'Pages/Z_System/buy.aspx', 'M10', '107', '', '', '', '');

-- Column captions, as buy.aspx.cs names the columns.
INSERT INTO field_name (field_text, field_name) VALUES
('Menu_ID', '功能编号'), ('Menu_Name', '功能名称'), ('MDJG', '买断价格'), ('CSJG', '单次价格'), ('BNJG', '包时价格');

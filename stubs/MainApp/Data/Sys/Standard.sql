-- 标准字典库（Sys\Standard.cdb）：各插件读取的表和列，以及少量数据。
CREATE TABLE T_DICT_DRUGS (ID INTEGER PRIMARY KEY, CODE TEXT NOT NULL, NAME TEXT, LOCAL_NAME TEXT, DISPLAY_NAME TEXT,
  METHOD_DISK TEXT, METHOD_MIC TEXT, METHOD_ETEST TEXT, METHOD_R01 TEXT, METHOD_R02 TEXT, METHOD_R03 TEXT, METHOD_R04 TEXT, METHOD_R05 TEXT,
  DISABLED INTEGER NOT NULL DEFAULT 0);
INSERT INTO T_DICT_DRUGS (ID, CODE, NAME, LOCAL_NAME, DISPLAY_NAME, METHOD_DISK, METHOD_MIC, METHOD_ETEST) VALUES
  (1, 'AMK', 'Amikacin', '阿米卡星', 'AMK 阿米卡星', 'AMK_ND30', 'AMK_NM', 'AMK_NE'),
  (2, 'CIP', 'Ciprofloxacin', '环丙沙星', 'CIP 环丙沙星', 'CIP_ND5', 'CIP_NM', 'CIP_NE'),
  (3, 'GEN', 'Gentamicin', '庆大霉素', 'GEN 庆大霉素', 'GEN_ND10', 'GEN_NM', 'GEN_NE'),
  (4, 'MEM', 'Meropenem', '美罗培南', 'MEM 美罗培南', 'MEM_ND10', 'MEM_NM', 'MEM_NE'),
  (5, 'OXA', 'Oxacillin', '苯唑西林', 'OXA 苯唑西林', 'OXA_ND1', 'OXA_NM', 'OXA_NE'),
  (6, 'IPM', 'Imipenem', '亚胺培南', 'IPM 亚胺培南', 'IPM_ND10', 'IPM_NM', 'IPM_NE'),
  (7, 'VAN', 'Vancomycin', '万古霉素', 'VAN 万古霉素', 'VAN_ND30', 'VAN_NM', 'VAN_NE');

CREATE TABLE V_DICT_ORGANISM (ID INTEGER PRIMARY KEY, CODE TEXT NOT NULL, NAME TEXT, LOCAL_NAME TEXT, DISPLAY_NAME TEXT,
  ORG_TYPE TEXT, DISABLED TEXT NOT NULL DEFAULT '0');
INSERT INTO V_DICT_ORGANISM (ID, CODE, NAME, LOCAL_NAME, DISPLAY_NAME, ORG_TYPE) VALUES
  (1, 'eco', 'Escherichia coli', '大肠埃希菌', 'eco 大肠埃希菌', '-'),
  (2, 'kpn', 'Klebsiella pneumoniae', '肺炎克雷伯菌', 'kpn 肺炎克雷伯菌', '-'),
  (3, 'sau', 'Staphylococcus aureus', '金黄色葡萄球菌', 'sau 金黄色葡萄球菌', '+'),
  (4, 'pae', 'Pseudomonas aeruginosa', '铜绿假单胞菌', 'pae 铜绿假单胞菌', '-'),
  (5, 'spn', 'Streptococcus pneumoniae', '肺炎链球菌', 'spn 肺炎链球菌', '+');

CREATE TABLE V_DICT_SPEC (ID INTEGER PRIMARY KEY, CODE TEXT NOT NULL, NAME TEXT, LOCAL_NAME TEXT, DISPLAY_NAME TEXT,
  CLASS_ID INTEGER, CLASS_CODE TEXT, CLASS_NAME TEXT, CLASS_DISPLAY_NAME TEXT, DISABLED INTEGER NOT NULL DEFAULT 0);
INSERT INTO V_DICT_SPEC (ID, CODE, NAME, LOCAL_NAME, DISPLAY_NAME, CLASS_ID, CLASS_CODE, CLASS_NAME, CLASS_DISPLAY_NAME) VALUES
  (1, 'ur', 'Urine', '尿', 'ur 尿', 1, 'ur', 'Urine', '尿液'),
  (2, 'bl', 'Blood', '血', 'bl 血', 2, 'bl', 'Blood', '血液'),
  (3, 'sp', 'Sputum', '痰', 'sp 痰', 3, 're', 'Respiratory', '呼吸道');

CREATE TABLE T_DICT_ANTI_FIELDS (ID INTEGER PRIMARY KEY, GUIDELINE_ID INTEGER NOT NULL, FIELD_CODE TEXT NOT NULL, FIELD_NAME TEXT,
  FIELD_LOCAL_NAME TEXT, FIELD_TYPE TEXT, DISABLED_STATUS INTEGER NOT NULL DEFAULT 0);
INSERT INTO T_DICT_ANTI_FIELDS (ID, GUIDELINE_ID, FIELD_CODE, FIELD_NAME, FIELD_LOCAL_NAME, FIELD_TYPE) VALUES
  (1, 1, 'AMK_ND30', 'Amikacin disk', '阿米卡星 纸片法', 'DISK'),
  (2, 1, 'AMK_NM', 'Amikacin MIC', '阿米卡星 MIC', 'MIC'),
  (3, 1, 'CIP_ND5', 'Ciprofloxacin disk', '环丙沙星 纸片法', 'DISK'),
  (4, 1, 'CIP_NM', 'Ciprofloxacin MIC', '环丙沙星 MIC', 'MIC'),
  (5, 1, 'GEN_ND10', 'Gentamicin disk', '庆大霉素 纸片法', 'DISK'),
  (6, 1, 'GEN_NM', 'Gentamicin MIC', '庆大霉素 MIC', 'MIC'),
  (7, 1, 'MEM_ND10', 'Meropenem disk', '美罗培南 纸片法', 'DISK'),
  (8, 1, 'MEM_NM', 'Meropenem MIC', '美罗培南 MIC', 'MIC'),
  (9, 1, 'MEM_NE', 'Meropenem Etest', '美罗培南 Etest', 'ETEST'),
  (10, 1, 'OXA_NM', 'Oxacillin MIC', '苯唑西林 MIC', 'MIC'),
  (11, 1, 'OXA_ND1', 'Oxacillin disk', '苯唑西林 纸片法', 'DISK'),
  (12, 1, 'IPM_NM', 'Imipenem MIC', '亚胺培南 MIC', 'MIC'),
  (13, 1, 'VAN_ND30', 'Vancomycin disk', '万古霉素 纸片法', 'DISK');

CREATE TABLE T_DICT_DETECT (CODE TEXT PRIMARY KEY, NAME TEXT, LOCAL_NAME TEXT);
INSERT INTO T_DICT_DETECT (CODE, NAME, LOCAL_NAME) VALUES ('ESBL', 'ESBL', '超广谱β-内酰胺酶'), ('MRSA', 'MRSA', '耐甲氧西林金黄色葡萄球菌'),
  ('BETA_LACT', 'Beta-lactamase', 'β内酰胺酶检测试验'), ('INDUC_CLI', 'Inducible clindamycin resistance', '诱导型克林霉素耐药试验');

CREATE TABLE T_DICT_CORRECT_FIELD (ID INTEGER PRIMARY KEY, WRONG_FIELDNAME TEXT NOT NULL, STANDARD_FIELDNAME TEXT, CATEGORY TEXT);
INSERT INTO T_DICT_CORRECT_FIELD (ID, WRONG_FIELDNAME, STANDARD_FIELDNAME, CATEGORY) VALUES (1, 'AMK_M', 'AMK_NM', 'ANTI');

CREATE TABLE T_DICT_CORRECT_FIELDVALUE (ID INTEGER PRIMARY KEY, FIELD_NAME TEXT NOT NULL, ERROR_VALUE TEXT, CORRECT_VALUE TEXT);
INSERT INTO T_DICT_CORRECT_FIELDVALUE (ID, FIELD_NAME, ERROR_VALUE, CORRECT_VALUE) VALUES
  (1, 'SEX', '男', 'm'), (2, 'SEX', '女', 'f'), (3, 'SEX', 'm', 'm'), (4, 'SEX', 'f', 'f'), (5, 'SPEC_TYPE', '尿液', 'ur');

-- 替身：迈瑞药敏仪器自己的 PostgreSQL 数据库不在本项目中；这里只建 011 读写的两张表，数据由测试写入。
CREATE TABLE IF NOT EXISTS "T_CASE" ("ID" uuid PRIMARY KEY, "ID_NUM" varchar(40), "INSTITUTE_CODE" varchar(15), "PATIENT_ID" varchar(30),
  "NAME" varchar(50), "SEX" varchar(2), "DATE_OF_BIRTH" varchar(20), "DATE_OF_VISIT" varchar(20), "AGE" varchar(10),
  "WARD_CODE" varchar(50), "WARD_NAME" varchar(50), "CARSS_DEPARTMENT_CODE" varchar(10), "CHIFUNGI_DEPARTMENT_CODE" varchar(10),
  "SPECIMEN_NUM" varchar(30), "SPECIMEN_TYPE" varchar(15), "SPECIMEN_NAME" varchar(200), "SPECIMEN_COLLECTION_DATE" timestamp,
  "SPECIMEN_CHECKIN_DATE" timestamp, "REPORT_DATE" timestamp, "ORGANISM_CODE" varchar(15), "ORGANISM_NAME" varchar(200),
  "DIAGNOSIS" varchar(200), "CARBGENE" varchar(50), "CAM_DATA_STATE" integer, "CAM_MESSAGE" varchar(200), "CAM_UPDATE_STATE" integer,
  "CAM_UPDATE_TIME" timestamp, "MR_DATA_STATE" varchar(15), "MR_UPDATE_STATE" integer, "MR_UPDATE_TIME" timestamp,
  "CREATE_BY" varchar(10), "CREATE_TIME" timestamp);
CREATE TABLE IF NOT EXISTS "T_CASE_TESTRESULT" ("ID" serial PRIMARY KEY, "CASE_ID" uuid REFERENCES "T_CASE" ("ID"), "ID_NUM" varchar(40),
  "SPECIMEN_NUM" varchar(30), "MR_ANTIBIOTIC_CODE" varchar(20), "MR_ANTIBIOTIC_CNNAME" varchar(100), "METHOD" varchar(10),
  "TEST_VALUE" varchar(20), "TEST_RESULT" varchar(10), "CARD_MODE" varchar(50), "CAM_DATA_STATE" integer, "CAM_UPDATE_STATE" integer,
  "CAM_UPDATE_TIME" timestamp, "MR_DATA_STATE" varchar(15), "MR_UPDATE_STATE" integer, "MR_UPDATE_TIME" timestamp,
  "CREATE_BY" varchar(10), "CREATE_TIME" timestamp);

-- 替身：珠海迪尔药敏系统自己的 MySQL 数据库不在本项目中；这里只建 012 读写的两张表，数据由测试写入。
CREATE TABLE IF NOT EXISTS lis_application (SampleIndex BIGINT PRIMARY KEY, SPEC_NUM VARCHAR(30), BTBarcode VARCHAR(30), ASTBarcode VARCHAR(30),
  PATIENT_ID VARCHAR(30), PatientNo VARCHAR(30), FULL_NAME VARCHAR(50), FIRST_NAME VARCHAR(50), LAST_NAME VARCHAR(50), Birth VARCHAR(20),
  AGE VARCHAR(10), SEX VARCHAR(4), Purpose VARCHAR(50), WARD VARCHAR(50), SpecCode VARCHAR(20), Specimen VARCHAR(50), BedNo VARCHAR(10),
  Diagnosis VARCHAR(200), SpRequest VARCHAR(200), Medication VARCHAR(200), SuspectedBact VARCHAR(100), Doctor VARCHAR(30),
  AdviceNo VARCHAR(30), ApplyDate DATETIME, SendDate DATETIME, Collector VARCHAR(30), SPEC_DATE DATETIME, ReceivedDate DATETIME,
  CollectPosition VARCHAR(50), Updated INT, UpdateDate DATETIME, CARSS_ReadDate DATETIME);
CREATE TABLE IF NOT EXISTS lis_result (ID INT AUTO_INCREMENT PRIMARY KEY, SampleIndex BIGINT, Prereport VARCHAR(200), Remark VARCHAR(200),
  BtResult TEXT, IdResult TEXT, MSResult TEXT, AstDrugResult TEXT, AstPhenoResult TEXT, AstAdvice TEXT, UuResult TEXT, BgroupResult TEXT,
  VaginResult TEXT, ImmuneResult TEXT, DATE_DATA VARCHAR(200), NoBactResult TEXT, LIS_ReadDate DATETIME, CARSS_ReadDate DATETIME,
  Updated INT, UpdateDate DATETIME);

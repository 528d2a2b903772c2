/*
 * Supplies the PostgreSQL side of a database-backed LIS data exchange. It hands the base class
 * Npgsql connections, commands and adapters, and builds the SQL text each overridden member
 * returns. The schema steps create a version table, a settings table, a case table, and a per-case
 * test result table tied to the case table by a foreign key; the demo steps fill them with five
 * sample cases. The read queries select cases from T_CASE and their results from T_CASE_TESTRESULT
 * using matching filters, so a batch of cases and its details cover the same case IDs. The write
 * queries set CAM_DATA_STATE, CAM_MESSAGE, CAM_UPDATE_STATE and CAM_UPDATE_TIME on T_CASE, with
 * values spliced into the SQL text and single quotes doubled in string values.
 */
namespace Elledex.LisDataTransfer.PostgreSQL;

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using global::Npgsql;
using Elledex.LisDataTransfer.Database;
using Elledex.LisDataTransfer.Modes;

/// <summary>
/// PostgreSQL 数据库 LIS 数据交换组件。
/// </summary>
public class LisDataTransferForPostgreSQL : BaseLisDataTransferForDatabase
{
    /// <summary>
    /// 获取 LIS 数据交换版本信息。
    /// </summary>
    /// <returns></returns>
    public override LisDataTransferRegisterInfoModel GetRegisterInfo()
    {
        // The model is built on the first call and cached in _regInfo. Later calls return that
        // same instance, so any change a caller makes to it is seen by later callers.
        if (_regInfo is null)
        {
            // The current version "3.0" appears both here and in the supported-version list, and
            // the T_VERSION insert in GetInitDatabaseScripts writes the same value. Keep these in
            // step when the version changes.
            _regInfo = this.BuildRegisterInfoModel(
                "PostgreSQL",
                "PostgreSQL 数据库",
                "3.0",
                ["1.0", "2.0", "3.0"],
                new DateTime(2025, 11, 12),
                "PostgreSQL 数据库LIS数据交换组件");
            // The update log is attached only when the cache is first filled. Editing this text
            // has no effect on a model that has already been cached in this process.
            _regInfo.UpdateLogs = "2025.11.12：第 3 次发布。";
        }
        return _regInfo;
    }

    /// <summary>
    /// The command and adapter builders below cast their connection to NpgsqlConnection, so they
    /// expect connections made here. A connection of another provider type makes those casts throw
    /// InvalidCastException.
    /// </summary>
    protected override IDbConnection BuildDbConnection(string connStr) => new NpgsqlConnection(connStr);

    /// <summary>
    /// Returns the schema build as ordered (SQL, description) steps, each depending only on earlier
    /// ones. The drops remove T_CASE_TESTRESULT before T_CASE because the result table holds a
    /// foreign key to T_CASE, and PostgreSQL refuses to drop a referenced table without CASCADE.
    /// The creates then run in dependency order: T_CASE and its indexes, then T_CASE_TESTRESULT and
    /// its indexes, and last the foreign key, so the referenced table exists before the constraint
    /// is added. Running these steps discards all existing case and result data.
    /// </summary>
    protected override IList<(string sqlText, string description)> GetInitDatabaseScripts()
    {
        // Table and index names are unquoted, so PostgreSQL stores them in lower case (T_CASE
        // becomes t_case); GetTableExistsSqlText allows for this. IX_CASE_ID_NUM is a unique
        // index, so a second case with the same ID_NUM is rejected. T_CASE_TESTRESULT.ID is
        // SERIAL: inserts leave it out, and the database assigns increasing numbers that the
        // details query sorts by. The last two steps seed the version row and the CODE_TYPE
        // setting.
        return
        [
            ( GetDropTableSqlText("T_VERSION"),             "删除 T_VERSION 表"),
            ( GetDropTableSqlText("T_SETTINGS"),            "删除 T_SETTINGS 表"),
            ( GetDropTableSqlText("T_CASE_TESTRESULT"),     "删除 T_CASE_TESTRESULT 表"),
            ( GetDropTableSqlText("T_CASE"),                "删除 T_CASE 表"),

            (@"create table T_VERSION (
                           VERSION              VARCHAR(30)          not null,
                           UPDATE_TIME          TIMESTAMP            not null,
                           COMMENT              VARCHAR(500)         null,
                           constraint PK_VERSION primary key (VERSION)
                        )",                                             "创建 T_VERSION 表"),

            (@"create table T_SETTINGS (
                           ITEM_KEY             VARCHAR(30)          not null,
                           ITEM_VALUE           VARCHAR(400)         null,
                           ITEM_CREATE_TIME     TIMESTAMP            not null,
                           ITEM_UPDATE_TIME     TIMESTAMP            null,
                           constraint PK_T_SETTINGS primary key (ITEM_KEY)
                        )",                                             "创建 T_SETTINGS 表"),

            (@"create table T_CASE (
                            ID                   varchar(40)          not null,
                            ID_NUM               varchar(40)          not null,
                            INSTITUTE_CODE       varchar(15)          null,
                            PATIENT_ID           varchar(30)          not null,
                            NAME                 varchar(50)          not null,
                            SEX                  char(1)              not null,
                            DATE_OF_BIRTH        TIMESTAMP            not null,
                            DATE_OF_VISIT        TIMESTAMP            null,
                            AGE                  varchar(4)           not null,
                            WARD_CODE            varchar(50)          not null,
                            WARD_NAME            varchar(50)          not null,
                            CARSS_DEPARTMENT_CODE varchar(10)          null,
                            CHIFUNGI_DEPARTMENT_CODE varchar(10)          null,
                            SPECIMEN_NUM         varchar(30)          not null,
                            SPECIMEN_TYPE        varchar(15)          not null,
                            SPECIMEN_NAME        varchar(200)         not null,
                            SPECIMEN_COLLECTION_DATE TIMESTAMP            null,
                            SPECIMEN_CHECKIN_DATE TIMESTAMP            not null,
                            REPORT_DATE          TIMESTAMP            null,
                            ORGANISM_CODE        varchar(15)          not null,
                            ORGANISM_NAME        varchar(200)         not null,
                            ORGANISM_TYPE        varchar(1)           null,
                            DIAGNOSIS            varchar(200)         null,
                            CARBGENE             varchar(50)          null,
                            CAM_DATA_STATE       INT4                 not null,
                            CAM_MESSAGE          varchar(200)         null,
                            CAM_UPDATE_STATE     INT4                 not null,
                            CAM_UPDATE_TIME      TIMESTAMP            null,
                            LIS_DATA_STATE       varchar(15)          null,
                            LIS_UPDATE_STATE     INT4                 not null,
                            LIS_UPDATE_TIME      TIMESTAMP            null,
                            CREATE_BY            varchar(10)          not null,
                            CREATE_TIME          TIMESTAMP            not null,
                            constraint PK_T_CASE primary key (ID)
                        )",                                            "创建 T_CASE 表"),

            ("create unique index IX_CASE_ID_NUM on T_CASE(ID_NUM)",   "为表 T_CASE 创建主键"),
            ("create index IX_CASE_SPECIMEN_NUM on T_CASE(SPECIMEN_NUM)",                     "为表 T_CASE 的 SPECIMEN_NUM 字段创建索引"),
            ("create index IX_CASE_PATIENT_ID on T_CASE(PATIENT_ID)",                         "为表 T_CASE 的 PATIENT_ID 字段创建索引"),
            ("create index IX_CASE_NAME on T_CASE(NAME)",                                     "为表 T_CASE 的 NAME 字段创建索引"),
            ("create index IX_CASE_ORGANISM_CODE on T_CASE (ORGANISM_CODE)",                  "为表 T_CASE 的 ORGANISM_CODE 字段创建索引"),

            (@"create table T_CASE_TESTRESULT (
                           ID                   SERIAL not null,
                           CASE_ID              varchar(40)          not null,
                           ID_NUM               varchar(40)          not null,
                           SPECIMEN_NUM         varchar(30)          not null,
                           ANTIBIOTIC_CODE      varchar(20)          not null,
                           ANTIBIOTIC_CNNAME    varchar(100)         not null,
                           METHOD               varchar(10)          not null,
                           FIELD_CODE           varchar(20)          not null,
                           TEST_VALUE           varchar(50)          not null,
                           TEST_RESULT          varchar(50)          not null,
                           INSTRUMENT           varchar(60)          null,
                           CARD_MODE            varchar(100)         null,
                           CAM_DATA_STATE       INT4                 not null,
                           CAM_UPDATE_STATE     INT4                 not null,
                           CAM_UPDATE_TIME      TIMESTAMP            null,
                           LIS_DATA_STATE       varchar(15)          null,
                           LIS_UPDATE_STATE     INT4                 not null,
                           LIS_UPDATE_TIME      TIMESTAMP            null,
                           CREATE_BY            varchar(10)          not null,
                           CREATE_TIME          TIMESTAMP            not null,
                           constraint PK_T_CASE_TESTRESULT primary key (ID)
                        )",                                            "创建 T_CASE_TESTRESULT 表"),

            ("create index IX_CASE_TESTRESULT_CASE_ID_FIELD_CODE on T_CASE_TESTRESULT (CASE_ID,FIELD_CODE)",                       "为表 T_CASE_TESTRESULT 的 CASE_ID,FIELD_CODE 字段创建索引"),
            ("create index IX_CASE_TESTRESULT_CASE_ID_ANTI_CODE_METHOD on T_CASE_TESTRESULT(CASE_ID,ANTIBIOTIC_CODE,METHOD)",     "为表 T_CASE_TESTRESULT 的 CASE_ID,ANTIBIOTIC_CODE,METHOD 字段创建索引"),
            ("create index IX_CASE_TESTRESULT_ID_NUM_FIELD_CODE on T_CASE_TESTRESULT(ID_NUM,FIELD_CODE)",                         "为表 T_CASE_TESTRESULT 的 ID_NUM, FIELD_CODE 字段创建索引"),
            ("create index IX_CASE_TESTRESULT_ID_NUM_ANTI_CODE_METHOD on T_CASE_TESTRESULT(ID_NUM,ANTIBIOTIC_CODE,METHOD)",       "为表 T_CASE_TESTRESULT 的 ID_NUM, ANTIBIOTIC_CODE, METHOD 字段创建索引"),
            ("create index IX_CASE_TESTRESULT_SPECIMEN_NUM on T_CASE_TESTRESULT(SPECIMEN_NUM)",                                   "为表 T_CASE_TESTRESULT 的 SPECIMEN_NUM 字段创建索引"),
            ("alter table T_CASE_TESTRESULT add constraint FK_CASE_TESTRESULT_R_CASE foreign key (CASE_ID) references T_CASE (ID)", "为表 T_CASE 和 T_CASE_TESTRESULT 创建外键约束关系"),

            ("INSERT INTO T_VERSION (VERSION, UPDATE_TIME, COMMENT) VALUES('3.0', NOW(), '支持梅里埃、BD、迪尔、迈瑞与CARSS标准对码体系')",                                              "设置默认版本号"),
            ("INSERT INTO T_SETTINGS (ITEM_KEY,ITEM_VALUE,ITEM_CREATE_TIME,ITEM_UPDATE_TIME) VALUES ('CODE_TYPE', 'CAMS', NOW(), NOW())",                                                      "设置默认参数"),
        ];
    }

    /// <summary>
    /// Builds the demo data steps. Only T_DEMO_ID_NUMS is dropped and recreated; rows are added to
    /// T_CASE and T_CASE_TESTRESULT as those tables stand. These steps therefore need the schema
    /// from GetInitDatabaseScripts to exist and to hold none of the five demo case IDs. Otherwise
    /// the T_CASE insert breaks the PK_T_CASE primary key and fails.
    /// </summary>
    protected override IList<(string sqlText, string description)> GetInitDemoDataScripts()
    {
        // The five ID_NUM values in T_DEMO_ID_NUMS are the same five used by the demo T_CASE rows.
        // Case rows go in before result rows because the foreign key requires each result's
        // CASE_ID to match an existing T_CASE.ID. Each demo case starts with CAM_DATA_STATE 0, so
        // a state query for value 0 returns all five. The result insert adds 17, 12, 12, 13 and 12
        // rows for the five cases, 66 in all, and SERIAL fills each ID.
        return
        [
            (GetDropTableSqlText("T_DEMO_ID_NUMS"),                                             "删除 T_DEMO_ID_NUMS 表"),
            (@"create table T_DEMO_ID_NUMS
                         (
                            ID_NUM VARCHAR(40) not null,
                            primary key (ID_NUM)
                         );", "创建 T_DEMO_ID_NUMS 表"),
            (@"
                        INSERT INTO T_DEMO_ID_NUMS(ID_NUM)
                             VALUES ('S20210331A000011-1'),
                                    ('S20210331A000012-1'),
                                    ('S20210331A000013-1'),
                                    ('S20210331A000014-1'),
                                    ('S20210331A000015-1');", "插入 T_DEMO_ID_NUMS 表数据"),


            (@"
                        INSERT INTO T_CASE(ID,ID_NUM,INSTITUTE_CODE,PATIENT_ID,NAME,SEX,DATE_OF_BIRTH,DATE_OF_VISIT,AGE,WARD_CODE,WARD_NAME,CARSS_DEPARTMENT_CODE,CHIFUNGI_DEPARTMENT_CODE,SPECIMEN_NUM,SPECIMEN_TYPE,SPECIMEN_NAME,SPECIMEN_COLLECTION_DATE,SPECIMEN_CHECKIN_DATE,REPORT_DATE,ORGANISM_CODE,ORGANISM_NAME,ORGANISM_TYPE,DIAGNOSIS,CARBGENE,CAM_DATA_STATE,CAM_MESSAGE,CAM_UPDATE_STATE,CAM_UPDATE_TIME,LIS_DATA_STATE,LIS_UPDATE_STATE,LIS_UPDATE_TIME,CREATE_BY,CREATE_TIME)
                             VALUES ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','E','2021033100001','欧阳丽','f','1988-01-01','2021-03-31','33','JZWK','急诊外科',      'EME','EMES','S20210331A000011','bl','血液',            '2021-04-01','2021-04-02','2021-04-05','eco','大肠埃希菌',    '-','无诊断',  '金属酶','0',NULL,'0',NULL,'0','0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','E','2021033100002','张四成','m','1987-01-01','2021-04-30','34','HXK' ,'呼吸内科',      'res','res' ,'S20210331A000012','sp','痰',              '2021-04-02','2021-04-03','2021-04-06','spn','肺炎链球菌',    '+','肺炎',    'KPC酶', '0',NULL,'0',NULL,'0','0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','W','2021033100003','李小五','m','1986-01-01','2021-05-31','35','GU15','骨十五科',      'ort','ort' ,'S20210331A000013','ak','皮肤脓肿',        '2021-04-04','2021-04-03','2021-04-07','pae','铜绿假单胞菌',  '-','小臂骨折','金属酶','0',NULL,'0',NULL,'0','0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','W','2021033100004','林美森','f','1985-01-01','2021-06-30','36','XYNK','血液内科',      'hem','hem' ,'S20210331A000014','ur','尿液',            '2021-04-04','2021-04-05','2021-04-08','sau','金黄色葡萄球菌','+','尿道炎',  'KPC酶', '0',NULL,'0',NULL,'0','0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','W','2021033100005','诸葛太','m','1984-01-01','2021-07-31','37','HXZZ','呼吸重症监护室','rcu','rcu' ,'S20210331A000015','ba','支气管肺泡灌洗液','2021-04-05','2021-04-06','2021-04-09','aba','鲍曼不动杆菌',  '-','糖尿病',  '金属酶','0',NULL,'0',NULL,'0','0',NULL,'LIS',NOW());", "插入 T_CASE 表数据"),


            (@"
                        INSERT INTO T_CASE_TESTRESULT (CASE_ID,ID_NUM,SPECIMEN_NUM,ANTIBIOTIC_CODE,ANTIBIOTIC_CNNAME,METHOD,FIELD_CODE,TEST_VALUE,TEST_RESULT,INSTRUMENT,CARD_MODE,CAM_DATA_STATE,CAM_UPDATE_STATE,CAM_UPDATE_TIME,LIS_DATA_STATE,LIS_UPDATE_STATE,LIS_UPDATE_TIME,CREATE_BY,CREATE_TIME)
                             VALUES ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','AMK','阿米卡星',          'DISK','AMK_ND30', '15','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','AMX','阿莫西林',          'DISK','AMX_ND25', '16','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','AMC','阿莫西林/克拉维酸', 'DISK','AMC_ND20', '17','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','AZM','阿奇霉素',          'DISK','AZM_ND15', '18','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','FOX','头孢西丁',          'DISK','FOX_ND30', '19','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','OXA','苯唑西林',          'DISK','OXA_ND1',  '20','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','SXT','复方磺胺甲噁唑',    'DISK','SXT_ND1_2','21','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','CLI','克林霉素',          'DISK','CLI_ND2',  '22','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','RIF','利福平',            'DISK','RIF_ND5',  '23','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','LNZ','利奈唑胺',          'DISK','LNZ_ND30', '24','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','VAN','万古霉素',          'DISK','VAN_ND30', '25','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','IPM','亚胺培南',          'MIC' ,'IPM_NM'  , '<=2' ,'S','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','MEM','美罗培南',          'MIC' ,'MEM_NM'  , '>=64','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','ESBL','超广谱β内酰胺酶检测试验', 'DETECT' ,'ESBL', '+','+','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','BETA_LACT','β内酰胺酶检测试验', 'DETECT' ,'BETA_LACT', '+','+','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','INDUC_CLI','诱导型克林霉素耐药试验', 'DETECT' ,'INDUC_CLI', '-','-','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),

                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','AMK','阿米卡星',          'DISK','AMK_ND30', '15','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','AMX','阿莫西林',          'DISK','AMX_ND25', '16','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','AMC','阿莫西林/克拉维酸', 'DISK','AMC_ND20', '17','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','AZM','阿奇霉素',          'DISK','AZM_ND15', '18','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','FOX','头孢西丁',          'DISK','FOX_ND30', '19','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','OXA','苯唑西林',          'DISK','OXA_ND1',  '20','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','SXT','复方磺胺甲噁唑',    'DISK','SXT_ND1_2','21','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','CLI','克林霉素',          'DISK','CLI_ND2',  '22','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','RIF','利福平',            'DISK','RIF_ND5',  '23','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','LNZ','利奈唑胺',          'DISK','LNZ_ND30', '24','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','VAN','万古霉素',          'DISK','VAN_ND30', '25','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),

                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','AMK','阿米卡星',          'DISK','AMK_ND30', '15','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','AMX','阿莫西林',          'DISK','AMX_ND25', '16','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','AMC','阿莫西林/克拉维酸', 'DISK','AMC_ND20', '17','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','AZM','阿奇霉素',          'DISK','AZM_ND15', '18','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','FOX','头孢西丁',          'DISK','FOX_ND30', '19','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','OXA','苯唑西林',          'DISK','OXA_ND1',  '20','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','SXT','复方磺胺甲噁唑',    'DISK','SXT_ND1_2','21','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','CLI','克林霉素',          'DISK','CLI_ND2',  '22','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','RIF','利福平',            'DISK','RIF_ND5',  '23','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','LNZ','利奈唑胺',          'DISK','LNZ_ND30', '24','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','VAN','万古霉素',          'DISK','VAN_ND30', '25','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),

                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','AMK','阿米卡星',          'DISK','AMK_ND30', '15','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','AMX','阿莫西林',          'DISK','AMX_ND25', '16','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','AMC','阿莫西林/克拉维酸', 'DISK','AMC_ND20', '17','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','AZM','阿奇霉素',          'DISK','AZM_ND15', '18','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','FOX','头孢西丁',          'DISK','FOX_ND30', '19','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','OXA','苯唑西林',          'DISK','OXA_ND1',  '20','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','SXT','复方磺胺甲噁唑',    'DISK','SXT_ND1_2','21','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','CLI','克林霉素',          'DISK','CLI_ND2',  '22','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','RIF','利福平',            'DISK','RIF_ND5',  '23','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','LNZ','利奈唑胺',          'DISK','LNZ_ND30', '24','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','VAN','万古霉素',          'DISK','VAN_ND30', '25','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','MRSA_SCRN','耐甲氧西林葡萄球菌检测试验', 'DETECT','MRSA_SCRN', '+','+','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),

                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','AMK','阿米卡星',          'DISK','AMK_ND30', '15','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','AMX','阿莫西林',          'DISK','AMX_ND25', '16','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','AMC','阿莫西林/克拉维酸', 'DISK','AMC_ND20', '17','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','AZM','阿奇霉素',          'DISK','AZM_ND15', '18','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','FOX','头孢西丁',          'DISK','FOX_ND30', '19','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','OXA','苯唑西林',          'DISK','OXA_ND1',  '20','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','SXT','复方磺胺甲噁唑',    'DISK','SXT_ND1_2','21','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','CLI','克林霉素',          'DISK','CLI_ND2',  '22','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','RIF','利福平',            'DISK','RIF_ND5',  '23','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','LNZ','利奈唑胺',          'DISK','LNZ_ND30', '24','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','VAN','万古霉素',          'DISK','VAN_ND30', '25','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()); ", "插入 T_CASE_TESTRESULT 表数据"),
        ];
    }

    /// <summary>
    /// IF EXISTS turns the drop into a no-op when the table is missing, so the init steps run on an
    /// empty database as well as an existing one. The name is unquoted, so it matches the
    /// lower-cased name the create statements produced. Without CASCADE, the drop fails while
    /// another table still references this one.
    /// </summary>
    protected override string GetDropTableSqlText(string tableName)
        => $"drop table if exists {tableName}";

    /// <summary>
    /// Builds a command with no transaction. The cast requires a connection of the kind
    /// BuildDbConnection creates.
    /// </summary>
    protected override IDbCommand BuildDbCommand(string sqlText, IDbConnection connection)
        => new NpgsqlCommand(sqlText, (NpgsqlConnection)connection);

    /// <summary>
    /// The transaction is cast to NpgsqlTransaction as well, so it must have been begun on an
    /// Npgsql connection. The command runs inside that transaction, so the caller's commit or
    /// rollback covers its changes.
    /// </summary>
    protected override IDbCommand BuildDbCommand(string sqlText, IDbConnection connection, IDbTransaction trans)
        => new NpgsqlCommand(sqlText, (NpgsqlConnection)connection, (NpgsqlTransaction)trans);

    /// <summary>
    /// The query text becomes the adapter's select command on the given connection, so filling
    /// through this adapter runs that query.
    /// </summary>
    protected override IDbDataAdapter BuildDataAdapter(string sqlText, IDbConnection connection)
        => new NpgsqlDataAdapter(sqlText, (NpgsqlConnection)connection);

    /// <summary>
    /// Orders cases by DATE_OF_VISIT and then PATIENT_ID. In ascending order PostgreSQL puts null
    /// DATE_OF_VISIT values after all dated ones. The details and state queries repeat this
    /// ordering so that a limited batch of cases and its results pick the same cases.
    /// </summary>
    protected override string GetRetrieveAllDataSqlText(int topX)
    {
        // A topX of 0 means no limit. Any other value, a negative one included, is written into
        // LIMIT as it is; for topX = 10 the query ends with LIMIT 10.
        if (topX == 0) return "SELECT * FROM T_CASE ORDER BY DATE_OF_VISIT, PATIENT_ID";
        return $"SELECT * FROM T_CASE ORDER BY DATE_OF_VISIT, PATIENT_ID LIMIT {topX}";
    }

    /// <summary>
    /// Repeats the ordering and limit of GetRetrieveAllDataSqlText inside the subquery, so it
    /// returns results for exactly the cases that query returns for the same topX.
    /// </summary>
    protected override string GetRetrieveAllDetailsDataSqlText(int topX)
    {
        // Result rows are sorted by case and then by the SERIAL ID, so each case's results come
        // out in the order they were inserted. A topX other than 0 keeps the first topX cases.
        if (topX == 0) return "SELECT * FROM T_CASE_TESTRESULT ORDER BY CASE_ID, ID";
        // Example: topX = 3 picks the three earliest cases by DATE_OF_VISIT, then PATIENT_ID. It
        // returns all of their result rows, however many each case has, so topX does not bound the
        // number of rows returned.
        return $"SELECT * FROM T_CASE_TESTRESULT WHERE CASE_ID IN (SELECT ID FROM T_CASE ORDER BY DATE_OF_VISIT, PATIENT_ID LIMIT {topX}) ORDER BY CASE_ID, ID";
    }

    /// <summary>
    /// Filters on CAM_DATA_STATE, the column the write queries set. The enum is written as its
    /// integer value, so the numbers stored in the column must match the MmDataState values.
    /// </summary>
    protected override string GetRetrieveByDataStateSqlText(MmDataState dataState, int topX)
    {
        // topX = 0 returns every case in that state. Any other value cuts the same ordered list
        // with LIMIT.
        if (topX == 0) return $"SELECT * FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState} ORDER BY DATE_OF_VISIT, PATIENT_ID";
        return $"SELECT * FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState} ORDER BY DATE_OF_VISIT, PATIENT_ID LIMIT {topX}";
    }

    /// <summary>
    /// Selects result rows for the cases that GetRetrieveByDataStateSqlText returns for the same
    /// state and topX. The outer query has no ORDER BY, so rows come back in whatever order
    /// PostgreSQL produces, not grouped by CASE_ID as in the all-details query.
    /// </summary>
    protected override string GetRetrieveDetailsByDataStateSqlText(MmDataState dataState, int topX)
    {
        if (topX == 0)
        {
            // Without a limit the subquery needs no ordering, because IN only tests membership.
            return $"SELECT * FROM T_CASE_TESTRESULT WHERE CASE_ID IN (SELECT ID FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState})";
        }
        else
        {
            // With a limit, the subquery repeats the DATE_OF_VISIT, PATIENT_ID ordering so that
            // LIMIT keeps the same topX cases as the matching case query.
            return $"SELECT * FROM T_CASE_TESTRESULT WHERE CASE_ID IN (SELECT ID FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState} ORDER BY DATE_OF_VISIT, PATIENT_ID LIMIT {topX})";
        }
    }

    /// <summary>
    /// Builds a quoted IN list from the keys and returns matching cases. More than 100 keys throws
    /// before any SQL is produced.
    /// </summary>
    protected override string GetRetrieveByPrimaryKeysSqlText(params string[] primaryKeys)
    {
        if (primaryKeys.Length > 100) throw new Exception("参数 primaryKeys 数组的长度不能超过 100。");
        // Single quotes in each key are doubled before joining: keys A1 and O'B give
        // ('A1','O''B'). A null key stays null through ?. and string.Join writes it as empty text,
        // giving ''. An empty array still yields ('') rather than (), which PostgreSQL would
        // reject as a syntax error.
        string value = "('" + string.Join("','", primaryKeys.Select(key => key?.Replace("'", "''"))) + "')";
        // The cases come back in the usual visit-date and patient order, whatever order the keys
        // had in the array.
        return "SELECT * FROM T_CASE WHERE ID IN " + value + " ORDER BY DATE_OF_VISIT, PATIENT_ID";
    }

    /// <summary>
    /// Uses the same 100-key limit and quoting as GetRetrieveByPrimaryKeysSqlText, so one key array
    /// selects the same case set in both queries.
    /// </summary>
    protected override string GetRetrieveDetailsByPrimaryKeysSqlText(params string[] primaryKeys)
    {
        if (primaryKeys.Length > 100) throw new Exception("参数 primaryKeys 数组的长度不能超过 100。");
        string value = "('" + string.Join("','", primaryKeys.Select(key => key?.Replace("'", "''"))) + "')";
        // The subquery keeps only keys present in T_CASE. Because the foreign key already ties
        // each CASE_ID to a T_CASE row, this matches filtering CASE_ID by the list directly. The
        // result rows are not ordered.
        return "SELECT * FROM T_CASE_TESTRESULT WHERE CASE_ID IN (SELECT ID FROM T_CASE WHERE ID IN " + value + ")";
    }

    /// <summary>
    /// There is no WHERE clause, so this updates every row of T_CASE. CAM_UPDATE_STATE is set to 1,
    /// and CAM_UPDATE_TIME takes the database server's now(), not the client clock.
    /// </summary>
    protected override string GetWriteAllDataStateSqlText(MmDataState dataState, string message)
    {
        // A null message becomes SQL NULL, which clears CAM_MESSAGE. Any other message is quoted
        // with its single quotes doubled, so it's done becomes 'it''s done'. CAM_MESSAGE is
        // varchar(200), and PostgreSQL rejects the update if the message is longer.
        return $"UPDATE T_CASE SET CAM_DATA_STATE = {(int)dataState}, CAM_MESSAGE = {(message is null ? "NULL" : $"'{message.Replace("'", "''")}'")}, CAM_UPDATE_STATE = 1, CAM_UPDATE_TIME = now()";
    }

    /// <summary>
    /// Runs the same update as GetWriteAllDataStateSqlText, limited to the given case IDs. At most
    /// 50 keys are accepted, half the limit of the read queries, and more throws before any SQL is
    /// built.
    /// </summary>
    protected override string GetWriteDataStateSqlText(MmDataState dataState, string message, params string[] primaryKeys)
    {
        if (primaryKeys.Length > 50) throw new Exception("参数 primaryKeys 数组的长度不能超过 50。");
        // Keys are quoted as in the read queries: quotes are doubled and null keys become ''. An
        // empty array yields WHERE ID IN ('') instead of an empty list.
        string value = "('" + string.Join("','", primaryKeys.Select(key => key?.Replace("'", "''"))) + "')";
        return $"UPDATE T_CASE SET CAM_DATA_STATE = {(int)dataState}, CAM_MESSAGE = {(message is null ? "NULL" : $"'{message.Replace("'", "''")}'")}, CAM_UPDATE_STATE = 1, CAM_UPDATE_TIME = now() WHERE ID IN {value}";
    }

    /// <summary>
    /// Single-case form of the state update. An ID not found in T_CASE updates zero rows without
    /// raising an error.
    /// </summary>
    protected override string GetWriteDataStateByPrimaryKeySqlText(MmDataState dataState, string message, string primaryKey)
    {
        // The key is quoted with its single quotes doubled. A null key interpolates as empty text,
        // giving WHERE ID = ''.
        return $"UPDATE T_CASE SET CAM_DATA_STATE = {(int)dataState}, CAM_MESSAGE = {(message is null ? "NULL" : $"'{message.Replace("'", "''")}'")}, CAM_UPDATE_STATE = 1, CAM_UPDATE_TIME = now() WHERE ID = '{primaryKey?.Replace("'", "''")}'";
    }

    /// <summary>
    /// Parses the text with Npgsql's keyword rules into a builder, so callers can read or change
    /// single settings such as host or database. A string Npgsql cannot parse throws here.
    /// </summary>
    public override DbConnectionStringBuilder GetConnectionStringBuilder(string connectionString)
    {
        return new NpgsqlConnectionStringBuilder(connectionString);
    }

    /// <summary>
    /// Counts rows in information_schema.tables under both the lower-case and the upper-case
    /// spelling of the name. The init steps create unquoted names, which PostgreSQL stores in lower
    /// case, so T_CASE is found as t_case. The upper-case test covers tables created with quoted
    /// upper-case names.
    /// </summary>
    protected override string GetTableExistsSqlText(string tableName)
    {
        // Example: T_Case checks both 't_case' and 'T_CASE', and if both exist the count is 2.
        // There is no table_schema condition, so a table of that name in any listed schema counts.
        // information_schema lists only tables the current user holds some privilege on.
        return $@"SELECT COUNT(*) AS Total FROM information_schema.tables WHERE table_name = '{tableName.ToLower().Replace("'", "''")}' OR table_name = '{tableName.ToUpper().Replace("'", "''")}'";
    }
}

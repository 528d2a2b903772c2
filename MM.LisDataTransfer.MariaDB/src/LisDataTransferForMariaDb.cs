/*
 * Adapts the shared database transfer base class to MariaDB through the MySqlConnector library: it
 * builds that library's connections, commands and adapters, and renders the MariaDB SQL text the
 * overridden members are asked for. The two script methods return ordered lists of statement and
 * description pairs. The first drops and recreates the version, settings, case and test result
 * tables with their indexes and foreign key. The second loads demo cases and results into those
 * tables. The query builders read cases from T_CASE and their results from T_CASE_TESTRESULT,
 * filtered by data state or case keys and capped by a topX count, while the write builders set the
 * state columns on T_CASE. Case keys, messages and the table name in the exists check go into
 * quoted literals through EscapeSqlString, and the data state and counts are inlined as integers.
 */
using Elledex.LisDataTransfer.Modes;
using MySqlConnector;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Elledex.LisDataTransfer.MariaDB
{
    /// <summary>
    /// Every member is an override except the private EscapeSqlString helper, so the order in which
    /// these members are called is set by Database.BaseLisDataTransferForDatabase. The class
    /// declares no fields of its own; the only state it touches is the inherited _regInfo cache.
    /// </summary>
    public class LisDataTransferForMariaDb : Database.BaseLisDataTransferForDatabase
    {
        /// <summary>
        /// 获取当前组件相关的注册信息对象实例
        /// </summary>
        /// <returns>根据组件内有关信息生成的注册信息对象实例</returns>
        public override LisDataTransferRegisterInfoModel GetRegisterInfo()
        {
            // The model is built on the first call and cached in _regInfo, so later calls return
            // the same instance, and a change a caller makes to it is seen by every later caller.
            if (_regInfo is null)
            {
                // The version string passed here and the '3.0' row inserted into T_VERSION by
                // GetInitDatabaseScripts are separate literals, so a new release has to change
                // both.
                _regInfo = BuildRegisterInfoModel("MariaDB", "MariaDB 数据库", "3.0", new[] { "1.0", "2.0", "3.0" }, new DateTime(2025, 11, 12), "MariaDB 数据库LIS数据交换组件");

                // UpdateLogs is set after the build and only inside the null check, so it is
                // written once per instance.
                _regInfo.UpdateLogs = "2025.11.12：第 3 次发布。";
            }
            return _regInfo;
        }

        /// <summary>
        /// 根据数据库连接字符串构建数据库连接类型的对象实例
        /// </summary>
        /// <param name="connStr">数据库连接字符串</param>
        protected override IDbConnection BuildDbConnection(string connStr)
        {
            // The connection is returned closed, and opening, closing and disposing it are left to
            // the caller. The command and adapter builders cast back to MySqlConnection, which
            // only works for connections made here.
            return new MySqlConnection(connStr);
        }

        /// <summary>
        /// 获取初始化数据库的 SQL 语句
        /// </summary>
        protected override IList<(string sqlText, string description)> GetInitDatabaseScripts()
        {
            // Drops run before any create, and T_CASE_TESTRESULT is dropped before T_CASE because
            // its FK_CASE_TESTRESULT_R_CASE foreign key references T_CASE; MariaDB refuses to drop
            // a referenced table while the child still holds the key.
            var renderedDropSinceVersion = GetDropTableSqlText("T_VERSION");
            var renderedDropTableSettings = GetDropTableSqlText("T_SETTINGS");
            // Go by the argument, not the variable name: renderedDropCase holds the
            // T_CASE_TESTRESULT drop and renderedDropCaseResult holds the T_CASE drop, and that
            // order is the one the list needs.
            var renderedDropCase = GetDropTableSqlText("T_CASE_TESTRESULT");
            var renderedDropCaseResult = GetDropTableSqlText("T_CASE");

            // The list is in run order: drops, then T_VERSION and T_SETTINGS, then T_CASE with its
            // indexes, then T_CASE_TESTRESULT with its indexes, then the foreign key once both
            // tables exist, and last the default version row and the CODE_TYPE setting. Because
            // every table is dropped first, running the list wipes all existing case and result
            // data. IX_CASE_ID_NUM is a unique index, so two cases may not share an ID_NUM.
            // T_CASE_TESTRESULT.ID is auto-increment, so inserts leave it out.
            return new List<(string sqlText, string desc)>()
            {
                (renderedDropSinceVersion, "删除 T_VERSION 表"),
                (renderedDropTableSettings, "删除 T_SETTINGS 表"),
                (renderedDropCase, "删除 T_CASE_TESTRESULT 表"),
                (renderedDropCaseResult, "删除 T_CASE 表"),

                ("drop table if exists T_VERSION", "删除 T_VERSION 表"),

                ("drop table if exists T_SETTINGS", "删除 T_SETTINGS 表"),

                ("drop table if exists T_CASE_TESTRESULT", "删除 T_CASE_TESTRESULT 表"),

                ("drop table if exists T_CASE", "删除 T_CASE 表"),

                (@"create table T_VERSION
                        (
                           VERSION              varchar(30) not null,
                           UPDATE_TIME          datetime not null,
                           COMMENT              varchar(500),
                           primary key (VERSION)
                        )", "创建 T_VERSION 表"),

                (@"create table T_SETTINGS
                        (
                           ITEM_KEY             VARCHAR(30) not null,
                           ITEM_VALUE           VARCHAR(400),
                           ITEM_CREATE_TIME     datetime not null,
                           ITEM_UPDATE_TIME     datetime,
                           primary key (ITEM_KEY)
                        )", "创建 T_SETTINGS 表"),

                (@"create table T_CASE (
                            ID                   varchar(40) not null,
                            ID_NUM               varchar(40) not null,
                            INSTITUTE_CODE       varchar(15),
                            PATIENT_ID           varchar(30) not null,
                            NAME                 varchar(50) not null,
                            SEX                  char(1) not null,
                            DATE_OF_BIRTH        datetime not null,
                            DATE_OF_VISIT        datetime,
                            AGE                  varchar(4) not null,
                            WARD_CODE            varchar(50) not null,
                            WARD_NAME            varchar(50) not null,
                            CARSS_DEPARTMENT_CODE varchar(10),
                            CHIFUNGI_DEPARTMENT_CODE varchar(10),
                            SPECIMEN_NUM         varchar(30) not null,
                            SPECIMEN_TYPE        varchar(15) not null,
                            SPECIMEN_NAME        varchar(200) not null,
                            SPECIMEN_COLLECTION_DATE datetime,
                            SPECIMEN_CHECKIN_DATE datetime not null,
                            REPORT_DATE          datetime,
                            ORGANISM_CODE        varchar(15) not null,
                            ORGANISM_NAME        varchar(200) not null,
                            ORGANISM_TYPE        varchar(1),
                            DIAGNOSIS            varchar(200),
                            CARBGENE             varchar(50),
                            CAM_DATA_STATE       int not null,
                            CAM_MESSAGE          varchar(200),
                            CAM_UPDATE_STATE     int not null,
                            CAM_UPDATE_TIME      datetime,
                            LIS_DATA_STATE       varchar(15),
                            LIS_UPDATE_STATE     int not null,
                            LIS_UPDATE_TIME      datetime,
                            CREATE_BY            varchar(10) not null,
                            CREATE_TIME          datetime not null,
                            primary key (ID)
                        )", "创建 T_CASE 表"),

                ("create unique index IX_CASE_ID_NUM on T_CASE(ID_NUM)", "为表 T_CASE 创建主键"),

                ("create index IX_CASE_SPECIMEN_NUM on T_CASE(SPECIMEN_NUM)", "为表 T_CASE 的 SPECIMEN_NUM 字段创建索引"),

                ("create index IX_CASE_PATIENT_ID on T_CASE(PATIENT_ID)", "为表 T_CASE 的 PATIENT_ID 字段创建索引"),

                ("create index IX_CASE_NAME on T_CASE(NAME)", "为表 T_CASE 的 NAME 字段创建索引"),

                ("create index IX_CASE_ORGANISM_CODE on T_CASE (ORGANISM_CODE)", "为表 T_CASE 的 ORGANISM_CODE 字段创建索引"),

                (@"create table T_CASE_TESTRESULT (
                           ID                   bigint not null auto_increment,
                           CASE_ID              varchar(40) not null,
                           ID_NUM               varchar(40) not null,
                           SPECIMEN_NUM         varchar(30) not null,
                           ANTIBIOTIC_CODE      varchar(20) not null,
                           ANTIBIOTIC_CNNAME    varchar(100) not null,
                           METHOD               varchar(10) not null,
                           FIELD_CODE           varchar(20) not null,
                           TEST_VALUE           varchar(50) not null,
                           TEST_RESULT          varchar(50) not null,
                           INSTRUMENT           varchar(60),
                           CARD_MODE            varchar(100),
                           CAM_DATA_STATE       int not null,
                           CAM_UPDATE_STATE     int not null,
                           CAM_UPDATE_TIME      datetime,
                           LIS_DATA_STATE       varchar(15),
                           LIS_UPDATE_STATE     int not null,
                           LIS_UPDATE_TIME      datetime,
                           CREATE_BY            varchar(10) not null,
                           CREATE_TIME          datetime not null,
                           primary key (ID)
                        )", "创建 T_CASE_TESTRESULT 表"),

                ("create index IX_CASE_TESTRESULT_CASE_ID_FIELD_CODE on T_CASE_TESTRESULT (CASE_ID,FIELD_CODE)", "为表 T_CASE_TESTRESULT 的 CASE_ID,FIELD_CODE 字段创建索引"),

                ("create index IX_CASE_TESTRESULT_CASE_ID_ANTI_CODE_METHOD on T_CASE_TESTRESULT(CASE_ID,ANTIBIOTIC_CODE,METHOD)", "为表 T_CASE_TESTRESULT 的 CASE_ID,ANTIBIOTIC_CODE,METHOD 字段创建索引"),

                ("create index IX_CASE_TESTRESULT_ID_NUM_FIELD_CODE on T_CASE_TESTRESULT(ID_NUM,FIELD_CODE)", "为表 T_CASE_TESTRESULT 的 ID_NUM, FIELD_CODE 字段创建索引"),

                ("create index IX_CASE_TESTRESULT_ID_NUM_ANTI_CODE_METHOD on T_CASE_TESTRESULT(ID_NUM,ANTIBIOTIC_CODE,METHOD)", "为表 T_CASE_TESTRESULT 的 ID_NUM, ANTIBIOTIC_CODE, METHOD 字段创建索引"),

                ("create index IX_CASE_TESTRESULT_SPECIMEN_NUM on T_CASE_TESTRESULT(SPECIMEN_NUM)", "为表 T_CASE_TESTRESULT 的 SPECIMEN_NUM 字段创建索引"),

                ("alter table T_CASE_TESTRESULT add constraint FK_CASE_TESTRESULT_R_CASE foreign key (CASE_ID) references T_CASE (ID)", "为表 T_CASE 和 T_CASE_TESTRESULT 创建外键约束关系"),

                ("INSERT INTO T_VERSION (VERSION, UPDATE_TIME, COMMENT) VALUES('3.0', CURRENT_TIMESTAMP, '支持梅里埃、BD、迪尔、迈瑞与CARSS标准对码体系')", "设置默认版本号"),

                ("INSERT INTO T_SETTINGS (ITEM_KEY,ITEM_VALUE,ITEM_CREATE_TIME,ITEM_UPDATE_TIME) VALUES ('CODE_TYPE', 'CAMS', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP)", "设置默认参数"),
            };
        }

        /// <summary>
        /// 获取初始化演示数据的 SQL 语句
        /// </summary>
        protected override IList<(string sqlText, string description)> GetInitDemoDataScripts()
        {
            // Only T_DEMO_ID_NUMS is dropped and recreated here. T_CASE and T_CASE_TESTRESULT must
            // already exist, as GetInitDatabaseScripts leaves them, and the demo rows are added to
            // them without clearing them first.
            var renderedDropDemoIdNums = GetDropTableSqlText("T_DEMO_ID_NUMS");

            // T_CASE rows are inserted before T_CASE_TESTRESULT rows because each result's CASE_ID
            // must match a T_CASE.ID under the foreign key. The case IDs and the ID_NUM and
            // SPECIMEN_NUM values are repeated literally in the result rows and in T_DEMO_ID_NUMS,
            // so changing one demo case means editing all three inserts. The cases have fixed
            // primary keys and ID_NUM is uniquely indexed, so a second run without re-initialising
            // the tables fails on the T_CASE insert. Integer state columns are given as quoted
            // strings such as '0', which MariaDB converts on insert.
            return new List<(string sqlText, string desc)>()
            {
                (renderedDropDemoIdNums, "删除 T_DEMO_ID_NUMS 表"),

                (@"
                    create table T_DEMO_ID_NUMS
                    (
                       ID_NUM VARCHAR(40) not null,
                       primary key (ID_NUM)
                    )", $"创建 T_DEMO_ID_NUMS 表"),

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
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','IPM','亚胺培南',          'MIC' ,'IPM_NM', '<=2' ,'S','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','MEM','美罗培南',          'MIC' ,'MEM_NM', '>=64','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()),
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
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',NOW()); ", "插入 T_CASE_TESTRESULT 表数据")
            };
        }

        /// <summary>
        /// 根据表名渲染出 Drop 语句
        /// </summary>
        /// <param name="tableName">要删除的表名</param>
        /// <returns>渲染出的 Drop 语句</returns>
        protected override string GetDropTableSqlText(string tableName)
        {
            // The table name is inserted as is, not quoted or escaped, so it must be a plain
            // identifier. Because of if exists, the drop succeeds when the table is missing, which
            // lets the init scripts run on an empty database.
            return $@"drop table if exists {tableName}";
        }

        /// <summary>
        /// 根据数据库命令 Sql 语句及数据库连接对象构建数据库命令对象
        /// </summary>
        /// <param name="sqlText">数据库命令的 Sql 语句</param>
        /// <param name="connection">数据库连接对象</param>
        protected override IDbCommand BuildDbCommand(string sqlText, IDbConnection connection)
        {
            // The cast throws InvalidCastException when the connection is not a MySqlConnection,
            // for example one opened by another provider.
            return new MySqlCommand(sqlText, (MySqlConnection)connection);
        }

        /// <summary>
        /// 根据数据库命令 Sql 语句、数据库连接对象及事务对象构建数据库命令对象
        /// </summary>
        /// <param name="sqlText">数据库命令的 Sql 语句</param>
        /// <param name="connection">数据库连接对象</param>
        /// <param name="trans">事务对象</param>
        protected override IDbCommand BuildDbCommand(string sqlText, IDbConnection connection, IDbTransaction trans)
        {
            // Both casts throw InvalidCastException for another provider's types. A null trans
            // passes its cast as null.
            return new MySqlCommand(sqlText, (MySqlConnection)connection, (MySqlTransaction)trans);
        }

        /// <summary>
        /// 根据数据库命令 Sql 语句及数据库连接对象构建数据库适配器对象
        /// </summary>
        /// <param name="sqlText">数据库命令的 Sql 语句</param>
        /// <param name="connection">数据库连接对象</param>
        protected override IDbDataAdapter BuildDataAdapter(string sqlText, IDbConnection connection)
        {
            // The same cast rule as in BuildDbCommand applies, and the adapter's select command
            // runs sqlText on that connection.
            return new MySqlDataAdapter(sqlText, (MySqlConnection)connection);
        }

        /// <summary>
        /// 构建查询所有数据的 Sql 语句
        /// </summary>
        /// <param name="topX">查询的数据量</param>
        /// <returns>构建好的 Sql 语句</returns>
        protected override string GetRetrieveAllDataSqlText(int topX)
        {
            // A topX of 0 means no row cap. Any other value is written into LIMIT 0,topX
            // unchanged, so the offset is always 0 and only the first topX cases in the sort order
            // are returned.
            string sqlText;

            if (0 == topX)
            {
                // Cases are sorted by visit date, then by patient ID. DATE_OF_VISIT is nullable,
                // and MariaDB sorts NULL first in ascending order, so cases without a visit date
                // come first.
                sqlText = @"SELECT * FROM T_CASE ORDER BY DATE_OF_VISIT, PATIENT_ID";
            }
            else
            {
                // Example: topX = 20 renders LIMIT 0,20, the first 20 cases in that order. The
                // derived table in GetRetrieveAllDetailsDataSqlText repeats this ORDER BY and
                // LIMIT, so the two must be changed together for the results to belong to the
                // returned cases.
                sqlText = $@"SELECT * FROM T_CASE ORDER BY DATE_OF_VISIT, PATIENT_ID LIMIT 0,{topX}";
            }
            return sqlText;
        }

        /// <summary>
        /// 构建查询所有结果数据的 Sql 语句
        /// </summary>
        /// <param name="topX">查询的数据量</param>
        /// <returns>构建好的 Sql 语句</returns>
        protected override string GetRetrieveAllDetailsDataSqlText(int topX)
        {
            // The rows are ordered by CASE_ID, so all results for one case are next to each other.
            // ID is auto-increment, so within a case the rows come in insert order. A topX other
            // than 0 keeps the results of the cases GetRetrieveAllDataSqlText returns.
            if (0 == topX)
            {
                return $@"SELECT * FROM T_CASE_TESTRESULT ORDER BY CASE_ID, ID";
            }
            // Example: topX = 5 takes the IDs of the first five cases in the derived table and
            // joins on CASE_ID. Every result of those five comes back, even when that is far more
            // than five rows, and a case with no results adds nothing.
            return $@"SELECT A.* FROM T_CASE_TESTRESULT AS A INNER JOIN (SELECT ID FROM T_CASE ORDER BY DATE_OF_VISIT, PATIENT_ID LIMIT 0,{topX}) AS B ON A.CASE_ID = B.ID ORDER BY A.CASE_ID, A.ID";
        }

        /// <summary>
        /// 构建根据数据状态查询基础数据的 Sql 语句
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="topX">查询的数据量</param>
        /// <returns>构建好的 Sql 语句</returns>
        protected override string GetRetrieveByDataStateSqlText(MmDataState dataState, int topX)
        {
            string sqlText;

            // As in GetRetrieveAllDataSqlText, 0 means no cap and any other value becomes the
            // LIMIT count.
            if (0 == topX)
            {
                // The enum is inlined as its integer value to match the int CAM_DATA_STATE column;
                // a state whose value is 2 renders as CAM_DATA_STATE = 2.
                sqlText = $@"SELECT * FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState} ORDER BY DATE_OF_VISIT, PATIENT_ID";
            }
            else
            {
                // With topX = 10 this returns up to ten cases in that state. The derived table in
                // GetRetrieveDetailsByDataStateSqlText repeats this filter, sort order and limit,
                // so both must change together.
                sqlText = $@"SELECT * FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState} ORDER BY DATE_OF_VISIT, PATIENT_ID LIMIT 0,{topX}";
            }
            return sqlText;
        }

        /// <summary>
        /// 构建根据数据状态查询结果数据的 Sql 语句
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="topX">查询的数据量</param>
        /// <returns>构建好的 Sql 语句</returns>
        protected override string GetRetrieveDetailsByDataStateSqlText(MmDataState dataState, int topX)
        {
            string sqlText;

            if (0 == topX)
            {
                // The state test sits in the join condition, and with an inner join it filters the
                // same as a WHERE clause would, so results of cases in other states are left out.
                // This branch has no ORDER BY, so the server decides the row order.
                sqlText = $@"SELECT A.* FROM T_CASE_TESTRESULT AS A INNER JOIN T_CASE AS B ON A.CASE_ID = B.ID AND B.CAM_DATA_STATE = {(int)dataState}";
            }
            else
            {
                // LIMIT counts cases, as in GetRetrieveByDataStateSqlText, so every result of the
                // first topX cases comes back. MariaDB takes no LIMIT in an IN subquery, so the
                // cases are a derived table.
                sqlText = $@"SELECT A.* FROM T_CASE_TESTRESULT AS A INNER JOIN (SELECT ID FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState} ORDER BY DATE_OF_VISIT, PATIENT_ID LIMIT 0,{topX}) AS B ON A.CASE_ID = B.ID";
            }
            return sqlText;
        }

        /// <summary>
        /// 构建根据基础数据主键查询基础数据的 Sql 语句
        /// </summary>
        /// <param name="primaryKeys">基础数据主键数组</param>
        /// <returns>构建好的 Sql 语句</returns>
        protected override string GetRetrieveByPrimaryKeysSqlText(params string[] primaryKeys)
        {
            // The 100-key cap is checked before any SQL is built, so 101 keys throw a plain
            // Exception. A null array, as opposed to an empty one, throws NullReferenceException
            // on Length.
            if (primaryKeys.Length > 100)
            {
                throw new Exception($"参数 primaryKeys 数组的长度不能超过 100。");
            }
            // Each key is escaped and wrapped in quotes, and the keys are joined with ','.
            // Example: keys a and b'c give ('a','b''c'). An empty array gives (''), which matches
            // only a case whose ID is an empty string. A null key also becomes '', because
            // EscapeSqlString returns null and string.Join writes null as empty.
            string condition = $"('{string.Join("','", primaryKeys.Select(key => EscapeSqlString(key)))}')";

            // Cases come back in the same visit date and patient ID order as the other case
            // queries, not in the order of primaryKeys. A key with no matching case is simply
            // absent from the result.
            return $@"SELECT * FROM T_CASE WHERE ID IN {condition} ORDER BY DATE_OF_VISIT, PATIENT_ID";
        }

        /// <summary>
        /// 构建根据基础数据主键查询结果数据的 Sql 语句
        /// </summary>
        /// <param name="primaryKeys">基础数据主键数组</param>
        /// <returns>构建好的 Sql 语句</returns>
        protected override string GetRetrieveDetailsByPrimaryKeysSqlText(params string[] primaryKeys)
        {
            // The cap is the same 100 keys as in GetRetrieveByPrimaryKeysSqlText, so one key list
            // is accepted by both the case query and this result query.
            if (primaryKeys.Length > 100)
            {
                throw new Exception($"参数 primaryKeys 数组的长度不能超过 100。");
            }

            // The key list is built exactly as in GetRetrieveByPrimaryKeysSqlText, with the same
            // handling of empty arrays and null keys.
            string condition = $"('{string.Join("','", primaryKeys.Select(key => EscapeSqlString(key)))}')";

            // The subquery narrows the keys to IDs present in T_CASE before matching CASE_ID.
            // There is no ORDER BY, so results of different cases may come back interleaved unless
            // the caller sorts them.
            return $@"SELECT * FROM T_CASE_TESTRESULT WHERE CASE_ID IN (SELECT ID FROM T_CASE WHERE ID IN {condition})";
        }

        /// <summary>
        /// 构建根据数据状态写入所有数据的 Sql 语句
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="message">消息内容</param>
        protected override string GetWriteAllDataStateSqlText(MmDataState dataState, string message)
        {
            // A null message becomes SQL NULL in CAM_MESSAGE, while an empty string is stored as
            // an empty string, so the two stay distinguishable. Example: the message It's done
            // renders as 'It''s done'.
            string renderedMessage = message is null ? "NULL" : $"'{EscapeSqlString(message)}'";

            // There is no WHERE clause, so every T_CASE row gets the state, the message,
            // CAM_UPDATE_STATE = 1 and the server time from now(). T_CASE_TESTRESULT rows are not
            // changed.
            return $@"UPDATE T_CASE SET CAM_DATA_STATE = {(int)dataState}, CAM_MESSAGE = {renderedMessage}, CAM_UPDATE_STATE = 1, CAM_UPDATE_TIME = now()";
        }

        /// <summary>
        /// 构建根据数据状态和主键写入数据的 Sql 语句
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="message">消息内容</param>
        /// <param name="primaryKeys">主键数组</param>
        protected override string GetWriteDataStateSqlText(MmDataState dataState, string message, params string[] primaryKeys)
        {
            // The 100-key cap matches the read builders and is checked before the message is
            // rendered.
            if (primaryKeys.Length > 100)
            {
                throw new Exception($"参数 primaryKeys 数组的长度不能超过 100。");
            }

            // The message follows the same rule as in GetWriteAllDataStateSqlText: null becomes
            // NULL, and anything else becomes an escaped quoted literal.
            string renderedMessage = message is null ? "NULL" : $"'{EscapeSqlString(message)}'";
            // An empty array renders ID IN (''), which updates only a case with an empty ID, never
            // every case.
            string primaryKeySubText = $"('{string.Join("','", primaryKeys.Select(key => EscapeSqlString(key)))}')";

            // The SET part is the same as in GetWriteAllDataStateSqlText, and the WHERE clause
            // limits it to the listed IDs; IDs with no matching case change nothing.
            return $@"UPDATE T_CASE SET CAM_DATA_STATE = {(int)dataState}, CAM_MESSAGE = {renderedMessage}, CAM_UPDATE_STATE = 1, CAM_UPDATE_TIME = now() WHERE ID IN {primaryKeySubText}";
        }

        /// <summary>
        /// 构建根据数据状态和主键写入数据的 Sql 语句
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="message">消息内容</param>
        /// <param name="primaryKey">主键</param>
        protected override string GetWriteDataStateByPrimaryKeySqlText(MmDataState dataState, string message, string primaryKey)
        {
            string renderedMessage = message is null ? "NULL" : $"'{EscapeSqlString(message)}'";
            // The key is escaped and quoted. A null key yields ID = '', because the null from
            // EscapeSqlString interpolates as an empty string. No length cap applies, since only
            // one key is written.
            return $@"UPDATE T_CASE SET CAM_DATA_STATE = {(int)dataState}, CAM_MESSAGE = {renderedMessage}, CAM_UPDATE_STATE = 1, CAM_UPDATE_TIME = now() WHERE ID = '{EscapeSqlString(primaryKey)}'";
        }

        /// <summary>
        /// 根据数据库连接字符串实例化数据库连接连接字符串构造器对象
        /// </summary>
        /// <param name="connectionString">数据库连接字符串</param>
        /// <returns>数据库连接字符串构造器对象实例</returns>
        public override DbConnectionStringBuilder GetConnectionStringBuilder(string connectionString)
        {
            // The builder parses connectionString into key and value pairs, which callers can read
            // or change and then turn back into a connection string.
            return new MySqlConnectionStringBuilder(connectionString);
        }

        /// <summary>
        /// 构建检测表是否存在的 Sql 语句
        /// </summary>
        /// <param name="tableName">要检测的表名</param>
        /// <returns>用于检测表是否存在的 Sql 语句</returns>
        protected override string GetTableExistsSqlText(string tableName)
        {
            // COUNT(*) always returns one row with the column Total: 1 when the table exists in
            // the connection's current database, otherwise 0. When the connection has no default
            // database, DATABASE() is NULL and the equality matches nothing, so Total is 0.
            return $"SELECT COUNT(*) AS Total FROM information_schema.tables WHERE table_schema =  DATABASE() AND table_name = '{EscapeSqlString(tableName)}'";
        }

        /// <summary>
        /// 转义 Sql 字符串字面量中的特殊字符
        /// </summary>
        /// <param name="value">要转义的字符串</param>
        /// <returns>转义后的字符串</returns>
        private static string EscapeSqlString(string value)
        {
            // A null value returns null through the ?. operator. Backslashes are doubled so that
            // MariaDB's default string escaping does not consume the next character, and single
            // quotes are doubled so they stay inside the literal. Example: a\b'c becomes a\\b''c.
            // The result is only fit for single-quoted string literals, not for identifiers.
            return value?.Replace("\\", "\\\\").Replace("'", "''");
        }
    }
}

/*
 * Supplies the SQL Server side of a database-backed LIS data exchange: the base class runs the
 * workflow and calls these overrides to get connections, commands, adapters and SQL text. The init
 * scripts drop and recreate the version, settings, case and test-result tables. The demo scripts
 * then fill the case and result tables, so they depend on the init scripts having run first.
 * Retrieval builders read cases from T_CASE and their rows from T_CASE_TESTRESULT, linked through
 * CASE_ID, and header and detail queries with the same arguments select the same cases. Write
 * builders update the CAM_ state columns on T_CASE, and the only state kept between calls is the
 * cached registration model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using Elledex.LisDataTransfer.Database;
using Elledex.LisDataTransfer.Modes;

namespace Elledex.LisDataTransfer.SqlServer
{
    /// <summary>
    /// SqlServer 数据库的 LIS 数据交换方式
    /// </summary>
    public class LisDataTransferForSqlServer : BaseLisDataTransferForDatabase
    {
        /// <summary>
        /// 获得当前组件的注册信息
        /// </summary>
        public override LisDataTransferRegisterInfoModel GetRegisterInfo()
        {
            // The registration model is built on the first call and stored in _regInfo, and every
            // later call returns that same instance without rebuilding it.
            if (this._regInfo == null)
            {
                // The arguments are the component key, its display name, the current version
                // "3.0", the list of versions, a release date and a description. The version "3.0"
                // matches the row the init script writes to T_VERSION, and each literal has to be
                // edited separately because nothing ties them together.
                this._regInfo = this.BuildRegisterInfoModel("SqlServer", "SQL Server 数据库", "3.0", new string[]
                {
                    "1.0","2.0","3.0"
                }, new DateTime(2025, 11, 12),
                "SQL Server 数据库LIS数据交换组件");

                // This is assigned inside the null check, so the log text is set once on the model
                // that is then cached and returned.
                this._regInfo.UpdateLogs = "2025.11.12：第 3 次发布。";
            }

            // After the first call this returns the cached instance, so a caller that changes the
            // returned model changes what later calls see.
            return this._regInfo;
        }

        #region 各种组件的创建语句

        /// <summary>
        /// 创建一个 SqlServer 数据库连接
        /// </summary>
        /// <param name="connStr">连接字符串</param>
        /// <returns></returns>
        protected override IDbConnection BuildDbConnection(string connStr)
        {
            // The connection string goes straight to SqlConnection, which does not open the
            // connection; opening and disposing are left to the caller in the base class.
            return new SqlConnection(connStr);
        }

        /// <summary>
        /// 生产初始化数据库的脚本
        /// </summary>
        /// <returns>sql语句、语句说明</returns>
        protected override IList<(string sqlText, string description)> GetInitDatabaseScripts()
        {
            // The script list runs in order and each tuple pairs a statement with its description.
            // The four drops come first, and T_CASE_TESTRESULT is dropped before T_CASE because
            // its foreign key references T_CASE, so dropping the parent first would fail while the
            // child exists. On creation T_CASE comes before T_CASE_TESTRESULT, and the foreign key
            // is added only after both exist. T_CASE has a nonclustered primary key on ID because
            // SQL Server allows one clustered index per table, and here that index is the unique
            // index on ID_NUM. The version row and the CODE_TYPE setting row are inserted last,
            // into the empty tables.
            return new List<(string sqlText, string description)>
            {
                (item1: this.GetDropTableSqlText("T_VERSION"), item2: "删除 T_VERSION 表"),
                (item1: this.GetDropTableSqlText("T_SETTINGS"), item2: "删除 T_SETTINGS 表"),
                (item1: this.GetDropTableSqlText("T_CASE_TESTRESULT"), item2: "删除 T_CASE_TESTRESULT 表"),
                (item1: this.GetDropTableSqlText("T_CASE"), item2: "删除 T_CASE 表"),
                (item1: @"create table T_VERSION (
                           VERSION              varchar(30)          not null,
                           UPDATE_TIME          datetime             not null,
                           COMMENT              nvarchar(500)        null,
                           constraint PK_VERSION primary key (VERSION)
                        )", item2: "创建 T_VERSION 表"),
                (item1: @"create table T_SETTINGS (
                           ITEM_KEY             nvarchar(30)         not null,
                           ITEM_VALUE           nvarchar(400)        null,
                           ITEM_CREATE_TIME     datetime             not null,
                           ITEM_UPDATE_TIME     datetime             null,
                           constraint PK_T_SETTINGS primary key nonclustered (ITEM_KEY)
                        )", item2: "创建 T_SETTINGS 表"),
                (item1: @"create table T_CASE (
                           ID                   nvarchar(40)         not null,
                           ID_NUM               nvarchar(40)         not null,
                           INSTITUTE_CODE       nvarchar(15)         null,
                           PATIENT_ID           nvarchar(30)         not null,
                           NAME                 nvarchar(50)         not null,
                           SEX                  nchar(1)             not null,
                           DATE_OF_BIRTH        datetime             not null,
                           DATE_OF_VISIT        datetime             null,
                           AGE                  nvarchar(4)          not null,
                           WARD_CODE            nvarchar(50)         not null,
                           WARD_NAME            nvarchar(50)         not null,
                           CARSS_DEPARTMENT_CODE varchar(10)          null,
                           CHIFUNGI_DEPARTMENT_CODE varchar(10)          null,
                           SPECIMEN_NUM         nvarchar(30)         not null,
                           SPECIMEN_TYPE        varchar(15)          not null,
                           SPECIMEN_NAME        nvarchar(200)        null,
                           SPECIMEN_COLLECTION_DATE datetime             null,
                           SPECIMEN_CHECKIN_DATE datetime             not null,
                           REPORT_DATE          datetime             null,
                           ORGANISM_CODE        varchar(15)          not null,
                           ORGANISM_NAME        nvarchar(200)        not null,
                           ORGANISM_TYPE        varchar(1)           null,
                           DIAGNOSIS            nvarchar(200)        null,
                           CARBGENE             nvarchar(50)         null,
                           CAM_DATA_STATE       int                  not null,
                           CAM_MESSAGE          nvarchar(200)        null,
                           CAM_UPDATE_STATE     int                  not null,
                           CAM_UPDATE_TIME      datetime             null,
                           LIS_DATA_STATE       nvarchar(15)         null,
                           LIS_UPDATE_STATE     int                  not null,
                           LIS_UPDATE_TIME      datetime             null,
                           CREATE_BY            nvarchar(10)         not null,
                           CREATE_TIME          datetime             not null,
                           constraint PK_T_CASE primary key nonclustered (ID)
                        )", item2: "创建 T_CASE 表"),
                (item1: "create unique clustered index IX_CASE_ID_NUM on T_CASE (ID_NUM ASC)", item2: "为表 T_CASE 创建主键"),
                (item1: "create index IX_CASE_SPECIMEN_NUM on T_CASE (SPECIMEN_NUM ASC)", item2: "为表 T_CASE 的 SPECIMEN_NUM 字段创建索引"),
                (item1: "create index IX_CASE_PATIENT_ID on T_CASE(PATIENT_ID ASC)", item2: "为表 T_CASE 的 PATIENT_ID 字段创建索引"),
                (item1: "create index IX_CASE_NAME on T_CASE(NAME ASC)", item2: "为表 T_CASE 的 NAME 字段创建索引"),
                (item1: "create index IX_CASE_ORGANISM_CODE on T_CASE (ORGANISM_CODE ASC)", item2: "为表 T_CASE 的 ORGANISM_CODE 字段创建索引"),
                (item1: @"create table T_CASE_TESTRESULT (
                           ID                   bigint               identity,
                           CASE_ID              nvarchar(40)         not null,
                           ID_NUM               nvarchar(40)         not null,
                           SPECIMEN_NUM         nvarchar(30)         not null,
                           ANTIBIOTIC_CODE      varchar(20)          not null,
                           ANTIBIOTIC_CNNAME    nvarchar(100)        not null,
                           METHOD               varchar(10)          not null,
                           FIELD_CODE           varchar(20)          not null,
                           TEST_VALUE           nvarchar(50)         not null,
                           TEST_RESULT          varchar(50)          not null,
                           INSTRUMENT           nvarchar(60)         null,
                           CARD_MODE            nvarchar(100)        null,
                           CAM_DATA_STATE       int                  not null,
                           CAM_UPDATE_STATE     int                  not null,
                           CAM_UPDATE_TIME      datetime             null,
                           LIS_DATA_STATE       nvarchar(15)         null,
                           LIS_UPDATE_STATE     int                  not null,
                           LIS_UPDATE_TIME      datetime             null,
                           CREATE_BY            nvarchar(10)         not null,
                           CREATE_TIME          datetime             not null,
                           constraint PK_T_CASE_TESTRESULT primary key (ID)
                        )", item2: "创建 T_CASE_TESTRESULT 表"),
                (item1: "create index IX_CASE_TESTRESULT_CASE_ID_FIELD_CODE on T_CASE_TESTRESULT (CASE_ID ASC,FIELD_CODE ASC)", item2: "为表 T_CASE_TESTRESULT 的 CASE_ID,FIELD_CODE 字段创建索引"),
                (item1: "create index IX_CASE_TESTRESULT_CASE_ID_ANTI_CODE_METHOD on T_CASE_TESTRESULT(CASE_ID ASC,ANTIBIOTIC_CODE ASC,METHOD ASC)", item2: "为表 T_CASE_TESTRESULT 的 CASE_ID,ANTIBIOTIC_CODE,METHOD 字段创建索引"),
                (item1: "create index IX_CASE_TESTRESULT_ID_NUM_FIELD_CODE on T_CASE_TESTRESULT(ID_NUM ASC,FIELD_CODE ASC)", item2: "为表 T_CASE_TESTRESULT 的 ID_NUM, FIELD_CODE 字段创建索引"),
                (item1: "create index IX_CASE_TESTRESULT_ID_NUM_ANTI_CODE_METHOD on T_CASE_TESTRESULT(ID_NUM ASC,ANTIBIOTIC_CODE ASC,METHOD ASC)", item2: "为表 T_CASE_TESTRESULT 的 ID_NUM, ANTIBIOTIC_CODE, METHOD 字段创建索引"),
                (item1: "create index IX_CASE_TESTRESULT_SPECIMEN_NUM on T_CASE_TESTRESULT(SPECIMEN_NUM ASC)", item2: "为表 T_CASE_TESTRESULT 的 SPECIMEN_NUM 字段创建索引"),
                (item1: "alter table T_CASE_TESTRESULT add constraint FK_CASE_TESTRESULT_R_CASE foreign key (CASE_ID) references T_CASE (ID)", item2: "为表 T_CASE 和 T_CASE_TESTRESULT 创建外键约束关系"),
                (item1: "INSERT INTO T_VERSION (VERSION, UPDATE_TIME, COMMENT) VALUES('3.0', GETDATE(), '支持梅里埃、BD、迪尔、迈瑞与CARSS标准对码体系')", item2: "设置默认版本号"),
                (item1: "INSERT INTO T_SETTINGS (ITEM_KEY,ITEM_VALUE,ITEM_CREATE_TIME,ITEM_UPDATE_TIME) VALUES ('CODE_TYPE', 'CAMS', GETDATE(), GETDATE())", item2: "设置默认参数"),
            };
        }

        /// <summary>
        /// 生产初始化演示数据的脚本
        /// </summary>
        /// <returns>sql语句、语句说明</returns>
        protected override IList<(string sqlText, string description)> GetInitDemoDataScripts()
        {
            // The demo script drops and recreates only T_DEMO_ID_NUMS and inserts into T_CASE and
            // T_CASE_TESTRESULT without clearing them. Because the T_CASE rows have fixed IDs and
            // ID_NUMs, the inserts succeed only when those values are not already present;
            // otherwise the primary key or the unique ID_NUM index rejects them. The five demo
            // ID_NUMs equal the ID_NUM values of the five demo cases. Result rows are inserted
            // after the cases because the foreign key requires each CASE_ID to exist. The result
            // insert omits the ID column because it is an identity column that SQL Server numbers
            // itself.
            return new List<(string sqlText, string description)>
            {
                (item1:this.GetDropTableSqlText("T_DEMO_ID_NUMS"), item2:"删除 T_DEMO_ID_NUMS 表"),
                (item1:
                    @"create table T_DEMO_ID_NUMS (
                               ID_NUM               nvarchar(30)         not null,
                               constraint PK_T_DEMO_ID_NUMS primary key (ID_NUM)
                        )", item2:"创建 T_DEMO_ID_NUMS 表"),
                (item1:
                    @"
                        INSERT INTO T_DEMO_ID_NUMS(ID_NUM)
                             VALUES ('S20210331A000011-1'),
                                    ('S20210331A000012-1'),
                                    ('S20210331A000013-1'),
                                    ('S20210331A000014-1'),
                                    ('S20210331A000015-1');", item2:"插入 T_DEMO_ID_NUMS 表数据"),
                (item1:
                    @"
                        INSERT INTO T_CASE(ID,ID_NUM,INSTITUTE_CODE,PATIENT_ID,NAME,SEX,DATE_OF_BIRTH,DATE_OF_VISIT,AGE,WARD_CODE,WARD_NAME,CARSS_DEPARTMENT_CODE,CHIFUNGI_DEPARTMENT_CODE,SPECIMEN_NUM,SPECIMEN_TYPE,SPECIMEN_NAME,SPECIMEN_COLLECTION_DATE,SPECIMEN_CHECKIN_DATE,REPORT_DATE,ORGANISM_CODE,ORGANISM_NAME,ORGANISM_TYPE,DIAGNOSIS,CARBGENE,CAM_DATA_STATE,CAM_MESSAGE,CAM_UPDATE_STATE,CAM_UPDATE_TIME,LIS_DATA_STATE,LIS_UPDATE_STATE,LIS_UPDATE_TIME,CREATE_BY,CREATE_TIME)
                             VALUES ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','E','2021033100001','欧阳丽','f','1988-01-01','2021-03-31','33','JZWK','急诊外科',      'EME','EMES','S20210331A000011','bl','血液',            '2021-04-01','2021-04-02','2021-04-05','eco','大肠埃希菌',    '-','无诊断',  '金属酶','0',NULL,'0',NULL,'0','0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','E','2021033100002','张四成','m','1987-01-01','2021-04-30','34','HXK' ,'呼吸内科',      'res','res' ,'S20210331A000012','sp','痰',              '2021-04-02','2021-04-03','2021-04-06','spn','肺炎链球菌',    '+','肺炎',    'KPC酶', '0',NULL,'0',NULL,'0','0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','W','2021033100003','李小五','m','1986-01-01','2021-05-31','35','GU15','骨十五科',      'ort','ort' ,'S20210331A000013','ak','皮肤脓肿',        '2021-04-04','2021-04-03','2021-04-07','pae','铜绿假单胞菌',  '-','小臂骨折','金属酶','0',NULL,'0',NULL,'0','0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','W','2021033100004','林美森','f','1985-01-01','2021-06-30','36','XYNK','血液内科',      'hem','hem' ,'S20210331A000014','ur','尿液',            '2021-04-04','2021-04-05','2021-04-08','sau','金黄色葡萄球菌','+','尿道炎',  'KPC酶', '0',NULL,'0',NULL,'0','0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','W','2021033100005','诸葛太','m','1984-01-01','2021-07-31','37','HXZZ','呼吸重症监护室','rcu','rcu' ,'S20210331A000015','ba','支气管肺泡灌洗液','2021-04-05','2021-04-06','2021-04-09','aba','鲍曼不动杆菌',  '-','糖尿病',  '金属酶','0',NULL,'0',NULL,'0','0',NULL,'LIS',GETDATE());",
                    item2:"插入 T_CASE 表数据"),
                (item1:
                    @"
                        INSERT INTO T_CASE_TESTRESULT (CASE_ID,ID_NUM,SPECIMEN_NUM,ANTIBIOTIC_CODE,ANTIBIOTIC_CNNAME,METHOD,FIELD_CODE,TEST_VALUE,TEST_RESULT,INSTRUMENT,CARD_MODE,CAM_DATA_STATE,CAM_UPDATE_STATE,CAM_UPDATE_TIME,LIS_DATA_STATE,LIS_UPDATE_STATE,LIS_UPDATE_TIME,CREATE_BY,CREATE_TIME)
                             VALUES ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','AMK','阿米卡星',          'DISK','AMK_ND30', '15','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','AMX','阿莫西林',          'DISK','AMX_ND25', '16','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','AMC','阿莫西林/克拉维酸', 'DISK','AMC_ND20', '17','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','AZM','阿奇霉素',          'DISK','AZM_ND15', '18','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','FOX','头孢西丁',          'DISK','FOX_ND30', '19','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','OXA','苯唑西林',          'DISK','OXA_ND1',  '20','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','SXT','复方磺胺甲噁唑',    'DISK','SXT_ND1_2','21','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','CLI','克林霉素',          'DISK','CLI_ND2',  '22','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','RIF','利福平',            'DISK','RIF_ND5',  '23','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','LNZ','利奈唑胺',          'DISK','LNZ_ND30', '24','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','VAN','万古霉素',          'DISK','VAN_ND30', '25','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','IPM','亚胺培南',          'MIC' ,'IPM_NM'  , '<=2' ,'S','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','MEM','美罗培南',          'MIC' ,'MEM_NM'  , '>=64','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','ESBL','超广谱β内酰胺酶检测试验', 'DETECT' ,'ESBL', '+','+','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','BETA_LACT','β内酰胺酶检测试验', 'DETECT' ,'BETA_LACT', '+','+','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('1C95A37A-56BA-46BA-AEDE-46567433B5BE','S20210331A000011-1','S20210331A000011','INDUC_CLI','诱导型克林霉素耐药试验', 'DETECT' ,'INDUC_CLI', '-','-','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),

                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','AMK','阿米卡星',          'DISK','AMK_ND30', '15','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','AMX','阿莫西林',          'DISK','AMX_ND25', '16','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','AMC','阿莫西林/克拉维酸', 'DISK','AMC_ND20', '17','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','AZM','阿奇霉素',          'DISK','AZM_ND15', '18','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','FOX','头孢西丁',          'DISK','FOX_ND30', '19','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','OXA','苯唑西林',          'DISK','OXA_ND1',  '20','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','SXT','复方磺胺甲噁唑',    'DISK','SXT_ND1_2','21','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','CLI','克林霉素',          'DISK','CLI_ND2',  '22','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','RIF','利福平',            'DISK','RIF_ND5',  '23','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','LNZ','利奈唑胺',          'DISK','LNZ_ND30', '24','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','VAN','万古霉素',          'DISK','VAN_ND30', '25','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('33460F68-ACAB-4C1A-9EE4-D0C9508B0C94','S20210331A000012-1','S20210331A000012','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),

                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','AMK','阿米卡星',          'DISK','AMK_ND30', '15','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','AMX','阿莫西林',          'DISK','AMX_ND25', '16','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','AMC','阿莫西林/克拉维酸', 'DISK','AMC_ND20', '17','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','AZM','阿奇霉素',          'DISK','AZM_ND15', '18','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','FOX','头孢西丁',          'DISK','FOX_ND30', '19','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','OXA','苯唑西林',          'DISK','OXA_ND1',  '20','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','SXT','复方磺胺甲噁唑',    'DISK','SXT_ND1_2','21','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','CLI','克林霉素',          'DISK','CLI_ND2',  '22','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','RIF','利福平',            'DISK','RIF_ND5',  '23','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','LNZ','利奈唑胺',          'DISK','LNZ_ND30', '24','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','VAN','万古霉素',          'DISK','VAN_ND30', '25','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('355C69AB-0663-4359-9890-F46D42E344F0','S20210331A000013-1','S20210331A000013','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),

                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','AMK','阿米卡星',          'DISK','AMK_ND30', '15','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','AMX','阿莫西林',          'DISK','AMX_ND25', '16','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','AMC','阿莫西林/克拉维酸', 'DISK','AMC_ND20', '17','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','AZM','阿奇霉素',          'DISK','AZM_ND15', '18','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','FOX','头孢西丁',          'DISK','FOX_ND30', '19','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','OXA','苯唑西林',          'DISK','OXA_ND1',  '20','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','SXT','复方磺胺甲噁唑',    'DISK','SXT_ND1_2','21','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','CLI','克林霉素',          'DISK','CLI_ND2',  '22','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','RIF','利福平',            'DISK','RIF_ND5',  '23','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','LNZ','利奈唑胺',          'DISK','LNZ_ND30', '24','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','VAN','万古霉素',          'DISK','VAN_ND30', '25','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('9BF5BA49-D05D-460A-ABB0-8487AFE6568D','S20210331A000014-1','S20210331A000014','MRSA_SCRN','耐甲氧西林葡萄球菌检测试验', 'DETECT','MRSA_SCRN', '+','+','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),

                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','AMK','阿米卡星',          'DISK','AMK_ND30', '15','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','AMX','阿莫西林',          'DISK','AMX_ND25', '16','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','AMC','阿莫西林/克拉维酸', 'DISK','AMC_ND20', '17','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','AZM','阿奇霉素',          'DISK','AZM_ND15', '18','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','FOX','头孢西丁',          'DISK','FOX_ND30', '19','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','OXA','苯唑西林',          'DISK','OXA_ND1',  '20','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','SXT','复方磺胺甲噁唑',    'DISK','SXT_ND1_2','21','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','CLI','克林霉素',          'DISK','CLI_ND2',  '22','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','RIF','利福平',            'DISK','RIF_ND5',  '23','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','LNZ','利奈唑胺',          'DISK','LNZ_ND30', '24','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','VAN','万古霉素',          'DISK','VAN_ND30', '25','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()),
                                    ('B1CA8D7F-0EEF-49AB-80B9-4E531326623E','S20210331A000015-1','S20210331A000015','TEC','替考拉宁',          'DISK','TEC_ND30', '26','R','VITEK2','GN16','0','0',NULL,NULL,'0',NULL,'LIS',GETDATE()); ",
                    item2:"插入 T_CASE_TESTRESULT 表数据"),
            };
        }

        /// <summary>
        /// 获得删除指定表的 Sql 语句
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        protected override string GetDropTableSqlText(string tableName)
        {
            // The check looks in sysobjects for a user table (type 'U') with this name, so a
            // missing table is skipped and the drop does not raise an error. This lets the init
            // scripts run on an empty database as well as on one that already has the tables.
            return $"if exists (select 1 from sysobjects where id = object_id('{tableName}') and type = 'U') drop table {tableName}";
        }

        #endregion

        #region 各种组建的创建方式

        /// <summary>
        /// 创建一个数据库命令
        /// </summary>
        /// <param name="sqlText">sql 脚本</param>
        /// <param name="connection">数据库连接</param>
        /// <returns></returns>
        protected override IDbCommand BuildDbCommand(string sqlText, IDbConnection connection)
        {
            // The cast requires a SqlConnection; any other IDbConnection throws
            // InvalidCastException here instead of failing later when the command runs.
            return new SqlCommand(sqlText, (SqlConnection)connection);
        }

        /// <summary>
        /// 创建一个数据库命令
        /// </summary>
        /// <param name="sqlText">Sql 脚本</param>
        /// <param name="connection">数据库连接</param>
        /// <param name="trans">事务</param>
        /// <returns></returns>
        protected override IDbCommand BuildDbCommand(string sqlText, IDbConnection connection, IDbTransaction trans)
        {
            // Casting a null transaction to SqlTransaction gives null, so a null trans creates a
            // command with no transaction, as the two-argument overload does.
            return new SqlCommand(sqlText, (SqlConnection)connection, (SqlTransaction)trans);
        }

        /// <summary>
        /// 创建一个数据库组件
        /// </summary>
        /// <param name="sqlText">sql 语句</param>
        /// <param name="connection">数据库连接</param>
        /// <returns></returns>
        protected override IDbDataAdapter BuildDataAdapter(string sqlText, IDbConnection connection)
        {
            // SqlDataAdapter uses sqlText as its select command on this connection; when Fill
            // runs, the adapter opens the connection if it is closed and closes it again
            // afterwards.
            return new SqlDataAdapter(sqlText, (SqlConnection)connection);
        }

        #endregion

        #region 各种 Sql 语句

        /// <summary>
        /// 获得检索所有数据的 sql 语句
        /// </summary>
        /// <param name="topX">选择的行数，0 表示选择全部</param>
        /// <returns></returns>
        protected override string GetRetrieveAllDataSqlText(int topX)
        {
            // A topX of 0 means no limit. Any other value is written into a TOP clause, so topX =
            // 20 gives "SELECT TOP 20 * FROM T_CASE ...".
            if (topX == 0)
            {
                return $"SELECT * FROM T_CASE ORDER BY DATE_OF_VISIT, PATIENT_ID";
            }
            else
            {
                // The ordering by visit date and then patient id decides which cases TOP keeps,
                // and the detail query uses the same ordering so it can select the same cases.
                return $"SELECT TOP {topX} * FROM T_CASE ORDER BY DATE_OF_VISIT, PATIENT_ID";
            }
        }

        /// <summary>
        /// 获得检索所有数据明细的 sql 语句
        /// </summary>
        /// <param name="topX">选择的行数，0 表示选择全部</param>
        /// <returns></returns>
        protected override string GetRetrieveAllDetailsDataSqlText(int topX)
        {
            // Detail rows are ordered by CASE_ID and then by the identity ID, so each case's
            // results stay together in the order they were inserted.
            if (topX == 0)
            {
                return $"SELECT * FROM T_CASE_TESTRESULT ORDER BY CASE_ID, ID";
            }
            else
            {
                // The subquery repeats the TOP and ORDER BY of the case query. With topX = 20 the
                // details belong to the same 20 cases that the case query with topX = 20 returns.
                // SQL Server accepts ORDER BY inside a subquery only when TOP is present, which is
                // why the ordering appears here and not in an unlimited IN list.
                return $"SELECT * FROM T_CASE_TESTRESULT WHERE CASE_ID IN (SELECT TOP {topX} ID FROM T_CASE ORDER BY DATE_OF_VISIT, PATIENT_ID) ORDER BY CASE_ID, ID";
            }
        }

        /// <summary>
        /// 获得检索指定状态的数据的 sql 语句
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="topX">选择的行数，0 表示选择全部</param>
        /// <returns></returns>
        protected override string GetRetrieveByDataStateSqlText(MmDataState dataState, int topX)
        {
            // The enum is cast to its integer value and compared with the int column
            // CAM_DATA_STATE, so the stored numbers must match the numbering of MmDataState.
            if (topX == 0)
            {
                return $"SELECT * FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState} ORDER BY DATE_OF_VISIT, PATIENT_ID";
            }
            else
            {
                // TOP applies after the state filter, so topX = 10 returns the first 10 cases in
                // that state by visit date and patient id, not the first 10 cases overall.
                return $"SELECT TOP {topX} * FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState} ORDER BY DATE_OF_VISIT, PATIENT_ID";
            }
        }

        /// <summary>
        /// 获得检索指定状态的数据的详情
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="topX">选择的行数，0 表示选择全部</param>
        /// <returns></returns>
        protected override string GetRetrieveDetailsByDataStateSqlText(MmDataState dataState, int topX)
        {
            // These detail queries have no outer ORDER BY, so the server decides the row order,
            // unlike the all-details query, which sorts by CASE_ID and ID.
            if (topX == 0)
            {
                // Without a limit the subquery has no ORDER BY, since SQL Server would reject one
                // there without TOP. It only needs to produce the set of matching case IDs.
                return $"SELECT * FROM T_CASE_TESTRESULT WHERE CASE_ID IN (SELECT ID FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState})";
            }
            else
            {
                // This uses the same filter, TOP and ordering as GetRetrieveByDataStateSqlText, so
                // the details match the cases that query returns for the same state and topX.
                return $"SELECT * FROM T_CASE_TESTRESULT WHERE CASE_ID IN (SELECT TOP {topX} ID FROM T_CASE WHERE CAM_DATA_STATE = {(int)dataState} ORDER BY DATE_OF_VISIT, PATIENT_ID)";
            }
        }

        /// <summary>
        /// 获得根据主键检索指定状态的数据的 sql 语句
        /// </summary>
        /// <param name="primaryKeys">主键</param>
        /// <returns></returns>
        protected override string GetRetrieveByPrimaryKeysSqlText(params string[] primaryKeys)
        {
            // More than 100 keys throws before any SQL is built. primaryKeys must not be null,
            // because its Length is read first.
            if (primaryKeys.Length > 100)
            {
                throw new Exception("参数 primaryKeys 数组的长度不能超过 100。");
            }
            // Each key has its single quotes doubled and the keys are joined into a quoted list.
            // For example, keys A and O'B give ('A','O''B'). A null key gives a null from the ?.
            // operator, which string.Join writes as nothing, so it becomes ''. An empty array
            // gives ('') instead of an empty list, so the IN clause still parses.
            var str = "('" + string.Join("','", primaryKeys.Select(k => k?.Replace("'", "''"))) + "')";
            // Matching rows come back in visit date and patient id order, the same as the other
            // case queries, not in the order of the keys passed in.
            return $"SELECT * FROM T_CASE WHERE ID IN {str} ORDER BY DATE_OF_VISIT, PATIENT_ID";
        }

        /// <summary>
        /// 获得根据主键检索指定状态的数据的详情的 sql 语句
        /// </summary>
        /// <param name="primaryKeys">主键</param>
        /// <returns></returns>
        protected override string GetRetrieveDetailsByPrimaryKeysSqlText(params string[] primaryKeys)
        {
            // The same 100-key limit and non-null requirement apply as in the case query, and the
            // check runs before any string is built.
            if (primaryKeys.Length > 100)
            {
                throw new Exception("参数 primaryKeys 数组的长度不能超过 100。");
            }
            // The list is built the same way as in the case query, with quotes doubled and keys
            // separated by ',', so both queries receive identical key literals.
            var str = "('" + string.Join("','", primaryKeys.Select(k => k?.Replace("'", "''"))) + "')";
            // The detail rows are filtered through T_CASE, so only keys that exist there select
            // anything. The foreign key already forces every CASE_ID to exist in T_CASE.
            return $"SELECT * FROM T_CASE_TESTRESULT WHERE CASE_ID IN (SELECT ID FROM T_CASE WHERE ID IN {str})";
        }

        /// <summary>
        /// 获得写入数据所有状态的 sql 语句
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="message">消息</param>
        /// <returns></returns>
        protected override string GetWriteAllDataStateSqlText(MmDataState dataState, string message)
        {
            // There is no WHERE clause, so every row of T_CASE gets the new state, message and
            // update time. A null message is written as SQL NULL. Otherwise quotes are doubled, so
            // the message it's becomes 'it''s'. CAM_UPDATE_STATE is set to 1 and CAM_UPDATE_TIME
            // to the server's clock.
            return $"UPDATE T_CASE SET CAM_DATA_STATE = {(int)dataState}, CAM_MESSAGE = {(message == null ? "NULL" : "'" + message.Replace("'", "''") + "'")}, CAM_UPDATE_STATE = 1, CAM_UPDATE_TIME = getdate()";
        }

        /// <summary>
        /// 获得写入数据状态的 sql 语句
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="message">消息</param>
        /// <param name="primaryKeys">主键</param>
        /// <returns></returns>
        protected override string GetWriteDataStateSqlText(MmDataState dataState, string message, params string[] primaryKeys)
        {
            // The same 100-key limit as the retrieval builders is checked before the statement is
            // built.
            if (primaryKeys.Length > 100)
            {
                throw new Exception("参数 primaryKeys 数组的长度不能超过 100。");
            }
            // The key list is built the same way as for retrieval, so an update for a set of keys
            // affects exactly the cases that the retrieval query for those keys returns.
            var str = "('" + string.Join("','", primaryKeys.Select(k => k?.Replace("'", "''"))) + "')";
            // This sets the same columns as the update for all rows, restricted to the listed IDs.
            // IDs that do not exist simply match no row and raise no error.
            return $"UPDATE T_CASE SET CAM_DATA_STATE = {(int)dataState}, CAM_MESSAGE = {(message == null ? "NULL" : "'" + message.Replace("'", "''") + "'")}, CAM_UPDATE_STATE = 1, CAM_UPDATE_TIME = getdate() WHERE ID IN {str}";
        }

        /// <summary>
        /// 获得写入数据状态的 sql 语句
        /// </summary>
        /// <param name="dataState">数据状态</param>
        /// <param name="message">消息</param>
        /// <param name="primaryKey">主键值</param>
        /// <returns></returns>
        protected override string GetWriteDataStateByPrimaryKeySqlText(MmDataState dataState, string message, string primaryKey)
        {
            // The single key is quoted with its quotes doubled, like each key in the list form. A
            // null key gives an empty literal through the ?. operator, so the statement compares
            // ID with an empty string.
            return $"UPDATE T_CASE SET CAM_DATA_STATE = {(int)dataState}, CAM_MESSAGE = {(message == null ? "NULL" : "'" + message.Replace("'", "''") + "'")}, CAM_UPDATE_STATE = 1, CAM_UPDATE_TIME = getdate() WHERE ID = '{primaryKey?.Replace("'", "''")}'";
        }

        #endregion

        /// <summary>
        /// 获得连接字符串构建器
        /// </summary>
        /// <param name="connectionString">连接字符串</param>
        /// <returns></returns>
        public override DbConnectionStringBuilder GetConnectionStringBuilder(string connectionString)
        {
            // SqlConnectionStringBuilder parses the string when it is constructed, so an
            // unrecognised keyword throws an ArgumentException here, before any connection is
            // attempted.
            return new SqlConnectionStringBuilder(connectionString);
        }

        /// <summary>
        /// 获得检查表是否存在的 sql 语句
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        protected override string GetTableExistsSqlText(string tableName)
        {
            // The query returns one row with a column named Total that holds the count.
            // INFORMATION_SCHEMA.TABLES lists views as well as tables and is not filtered by
            // schema here, so the count can be above 1 and is not limited to user tables, unlike
            // the type 'U' check used by the drop statement. The N prefix makes the name a Unicode
            // literal.
            return $"SELECT COUNT(*) AS Total FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = N'{tableName}'";
        }
    }
}

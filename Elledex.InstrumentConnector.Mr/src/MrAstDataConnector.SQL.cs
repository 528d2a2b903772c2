/*
 * Holds the SQL text the connector runs against two stores: PostgreSQL queries on the instrument's
 * T_CASE and T_CASE_TESTRESULT tables, and SQLite statements on the local T_DATA, T_DATA_DETAILS
 * and T_INSTRUMENT_DATAFILE tables. The PostgreSQL selects share one window: rows whose
 * CREATE_TIME or MR_UPDATE_TIME is at or after @startingTime. The read queries also require
 * CAM_DATA_STATE to be 0 or NULL. The delete queries instead require MR_DATA_STATE = 'DELETE' and
 * also accept rows whose MR_UPDATE_TIME is NULL. The AST select joins each result to its case
 * under the same case filter and drops results marked 'DELETE'. The SQLite deletes touch only rows
 * with FROM_INSTRUMENT = 1 and the given instrument mode, and the detail delete by uid must run
 * before the master delete, because its subquery reaches the details through the master row.
 */
using Elledex.InstrumentConnector.Models;
using Elledex.InstrumentConnector.Mr;
using Elledex.InstrumentConnector.Mr.Helpers;
using Elledex.InstrumentConnector.Mr.Models;
using Elledex.Plugins.Core;
using Elledex.Sqlite;
using Elledex.Utils;
using Elledex.Whonet;
using Newtonsoft.Json;
using Npgsql;
using System.Data.SQLite;
using System.Dynamic;
using System.Security.Cryptography;
using System.Windows.Forms;

namespace Elledex.InstrumentConnector.Mr {
    public partial class MrAstDataConnector : BaseInstrumentConnector {
        #region MR数据库查询&格式化
        // 获取MR需要删除的病原菌数量
        private const string _MR_SQL_SELECT_DELETED_CASE_DATA_COUNT =
            "SELECT COUNT(*) AS TOTAL " +
            "FROM \"T_CASE\" " +
            "WHERE (\"CREATE_TIME\" >= @startingTime OR \"MR_UPDATE_TIME\" >= @startingTime OR \"MR_UPDATE_TIME\" IS NULL) AND \"MR_DATA_STATE\" = 'DELETE'";
        // 获取MR需要删除的病原菌数据
        private const string _MR_SQL_SELECT_DELETED_CASE_DATA =
            "SELECT \"ID\", \"ID_NUM\", \"INSTITUTE_CODE\", \"PATIENT_ID\", \"NAME\", \"SEX\", \"DATE_OF_BIRTH\", \"DATE_OF_VISIT\", \"AGE\", \"WARD_CODE\", \"WARD_NAME\", \"CARSS_DEPARTMENT_CODE\", \"CHIFUNGI_DEPARTMENT_CODE\", \"SPECIMEN_NUM\", \"SPECIMEN_TYPE\", \"SPECIMEN_NAME\", \"SPECIMEN_COLLECTION_DATE\", \"SPECIMEN_CHECKIN_DATE\", \"REPORT_DATE\", \"ORGANISM_CODE\", \"ORGANISM_NAME\", \"DIAGNOSIS\", \"CARBGENE\", \"CAM_DATA_STATE\", \"CAM_MESSAGE\", \"CAM_UPDATE_STATE\", \"CAM_UPDATE_TIME\", \"MR_DATA_STATE\", \"MR_UPDATE_STATE\", \"MR_UPDATE_TIME\", \"CREATE_BY\", \"CREATE_TIME\" " +
            "FROM \"T_CASE\" " +
            "WHERE (\"CREATE_TIME\" >= @startingTime OR \"MR_UPDATE_TIME\" >= @startingTime OR \"MR_UPDATE_TIME\" IS NULL) AND \"MR_DATA_STATE\" = 'DELETE'";

        // 获取MR需要读取的病原菌数量
        private const string _MR_SQL_SELECT_CASE_DATA_COUNT =
            "SELECT COUNT(*) AS TOTAL " +
            "FROM \"T_CASE\" " +
            "WHERE (\"CREATE_TIME\" >= @startingTime OR \"MR_UPDATE_TIME\" >= @startingTime) AND (\"CAM_DATA_STATE\" = 0 OR \"CAM_DATA_STATE\" IS NULL)";
        // 获取MR需要读取的病原菌数据
        private const string _MR_SQL_SELECT_CASE_DATA =
            "SELECT \"ID\", \"ID_NUM\", \"INSTITUTE_CODE\", \"PATIENT_ID\", \"NAME\", \"SEX\", \"DATE_OF_BIRTH\", \"DATE_OF_VISIT\", \"AGE\", \"WARD_CODE\", \"WARD_NAME\", \"CARSS_DEPARTMENT_CODE\", \"CHIFUNGI_DEPARTMENT_CODE\", \"SPECIMEN_NUM\", \"SPECIMEN_TYPE\", \"SPECIMEN_NAME\", \"SPECIMEN_COLLECTION_DATE\", \"SPECIMEN_CHECKIN_DATE\", \"REPORT_DATE\", \"ORGANISM_CODE\", \"ORGANISM_NAME\", \"DIAGNOSIS\", \"CARBGENE\", \"CAM_DATA_STATE\", \"CAM_MESSAGE\", \"CAM_UPDATE_STATE\", \"CAM_UPDATE_TIME\", \"MR_DATA_STATE\", \"MR_UPDATE_STATE\", \"MR_UPDATE_TIME\", \"CREATE_BY\", \"CREATE_TIME\" " +
            "FROM \"T_CASE\" " +
            "WHERE (\"CREATE_TIME\" >= @startingTime OR \"MR_UPDATE_TIME\" >= @startingTime) AND (\"CAM_DATA_STATE\" = 0 OR \"CAM_DATA_STATE\" IS NULL)";

        // 获取关联的药敏数据
        private const string _MR_SQL_SELECT_AST_DATA =
            "SELECT A.\"ID\", A.\"CASE_ID\", A.\"ID_NUM\", A.\"SPECIMEN_NUM\", A.\"MR_ANTIBIOTIC_CODE\", A.\"MR_ANTIBIOTIC_CNNAME\", A.\"METHOD\", A.\"TEST_VALUE\", A.\"TEST_RESULT\", A.\"CARD_MODE\", A.\"CAM_DATA_STATE\", A.\"CAM_UPDATE_STATE\", A.\"CAM_UPDATE_TIME\", A.\"MR_DATA_STATE\", A.\"MR_UPDATE_STATE\", A.\"MR_UPDATE_TIME\", A.\"CREATE_BY\", A.\"CREATE_TIME\" " +
            "FROM \"T_CASE_TESTRESULT\" AS A " +
            "INNER JOIN \"T_CASE\" AS B ON A.\"CASE_ID\" = B.\"ID\" AND (B.\"CREATE_TIME\" >= @startingTime OR B.\"MR_UPDATE_TIME\" >= @startingTime) AND (B.\"CAM_DATA_STATE\" = 0 OR B.\"CAM_DATA_STATE\" IS NULL) AND (A.\"MR_DATA_STATE\" IS NULL OR A.\"MR_DATA_STATE\"<>'DELETE')";

        // 回写读取状态
        private const string _MR_SQL_UPDATE_CASE_READ_TIME = "UPDATE \"T_CASE\" SET \"CAM_DATA_STATE\" = 1, \"CAM_UPDATE_STATE\" = 1, \"CAM_UPDATE_TIME\" = @dbTime WHERE \"ID\"::text = ANY(@ids)";
        private const string _MR_SQL_UPDATE_AST_READ_TIME = "UPDATE \"T_CASE_TESTRESULT\" SET \"CAM_DATA_STATE\" = 1, \"CAM_UPDATE_STATE\" = 1, \"CAM_UPDATE_TIME\" = @dbTime WHERE \"CASE_ID\"::text = ANY(@ids)";

        /// <summary>
        /// Name given to the fetched case tables, both the read table and the deleted-case table,
        /// since they share the same columns; ADO.NET's DataTable.WriteXml and WriteXmlSchema
        /// require a non-empty TableName, and the read case table is dumped to XML.
        /// </summary>
        private const string _MR_TABLE_NAME_T_CASE = "T_CASE";
        /// <summary>
        /// Name set on the DataTable returned by GetAstData; that table is not dumped but is
        /// searched by CASE_ID when the cases are converted to models.
        /// </summary>
        private const string _MR_TABLE_NAME_T_CASE_TEST_RESULT = "T_CASE_TESTRESULT";
        #endregion

        #region SQLite等数据库查询&格式化
        // 按dataId和instrumentMode删除主表数据
        private const string _SQLITE_SQL_DELETE_DATA_BY_DATA_ID =
            "DELETE FROM T_DATA " +
            "WHERE DATA_ID = @dataId AND INSTRUMENT_MODE = @instrumentMode AND FROM_INSTRUMENT = 1";
        // 按dataUid和instrumentMode删除主表数据
        private const string _SQLITE_SQL_DELETE_MASTER_DATA_BY_MR_DATA_UID =
            "DELETE FROM T_DATA " +
            "WHERE INSTRUMENT_DATA_UID = @dataUid AND INSTRUMENT_MODE = @instrumentMode AND FROM_INSTRUMENT = 1";
        // 按dataUid和instrumentMode删除明细数据
        private const string _SQLITE_SQL_DELETE_DATA_DETAILS_BY_MR_DATA_UID =
            "DELETE FROM T_DATA_DETAILS " +
            "WHERE DATA_ID IN (" +
            "SELECT ID FROM T_DATA " +
            "WHERE INSTRUMENT_DATA_UID = @dataUid AND INSTRUMENT_MODE = @instrumentMode AND FROM_INSTRUMENT = 1" +
            ")";
        // 按dataId和instrumentMode删除明细数据
        private const string _SQLITE_SQL_DELETE_DATA_DETAILS =
            "DELETE FROM T_DATA_DETAILS " +
            "WHERE DATA_ID = @dataId AND INSTRUMENT_MODE = @instrumentMode AND FROM_INSTRUMENT = 1";

        // SELECT MASTER DATA BY ID_NUM
        private const string _SQLITE_SQL_SELECT_MASTER_BY_ID_NUM =
            @"SELECT * FROM T_DATA " +
                @"WHERE ID_NUM = @idNum";
        // SELECT MASTER DATA BY MR_DATA_UID
        private const string _SQLITE_SQL_SELECT_MASTER_DATA_BY_MR_DATA_UID =
            "SELECT * FROM T_DATA " +
            "WHERE INSTRUMENT_DATA_UID = @dataUid";
        // SELECT MASTER DETAILS DATA BY MR_DATA_UID
        private const string _SQLITE_SQL_SELECT_DETAILS_BY_MR_DATA_UID =
            "SELECT * FROM T_DATA_DETAILS " +
            "WHERE DATA_ID IN (" +
            "SELECT ID FROM T_DATA " +
            "WHERE INSTRUMENT_DATA_UID = @dataUid" +
            ")";
        // SELECT DETAILS TABLE SCHEMA
        private const string _SQLITE_SQL_SELECT_DETAILS_EMPTY_DATA =
            "SELECT * FROM T_DATA_DETAILS WHERE 1<>1";
        // SELECT INSTRUMENT_DATAFILE BY FILE_NAME
        private const string _SQLITE_SQL_SELECT_INSTRUMENT_DATA_FILE =
            "SELECT * FROM T_INSTRUMENT_DATAFILE " +
            "WHERE FILE_NAME = @fileName";
        #endregion

    }
}

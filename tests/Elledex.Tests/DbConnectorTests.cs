/*
 * Runs the Mr and Zalrerel connectors end to end through AppRunner and checks what they write into
 * the LabData SQLite file, what they print and which settings they store. A test first clears the
 * LabData file and the connector's StartingTime, then seeds the instrument database with
 * AppRunner.ExecuteSql and calls the start command, usually through Start. All state lives outside
 * the class: the LabData file, the connector settings and the two database servers. Each test
 * therefore resets that state itself, and ImportMrCase builds the shared starting point for the Mr
 * tests.
 */
using Elledex.Sqlite;
using System.IO;
using Xunit;

namespace Elledex.Tests
{
    /// <summary>
    /// 迈瑞（PostgreSQL）与珠海迪尔（MariaDB）仪器连接器，经启动程序运行，连接本机服务器。
    /// </summary>
    public class DbConnectorTests
    {
        /// <summary>
        /// Fixed case ID, used both when the case and its results are inserted and when later
        /// updates flag that same case.
        /// </summary>
        private const string MrCase = "11111111-1111-1111-1111-111111111111";

        /// <summary>
        /// Writes straight into the LabData file without going through a connector, so a test can
        /// add rows no instrument sent. The using block closes the connection before the next
        /// connector run opens the file.
        /// </summary>
        private static void ExecuteLabDataSql(string sqlText)
        {
            using (var connection = SqliteHelper.Open(AppRunner.LabDataFile))
            {
                SqliteHelper.ExecuteSql(sqlText, connection);
            }
        }

        /// <summary>
        /// The output is the assertion message, so a failed run shows what the connector printed. A
        /// run counts as successful only with exit code 0 and "result: 0" in the output. The result
        /// is returned so callers can check further messages.
        /// </summary>
        private static (int exitCode, string output) Start(string code)
        {
            var result = AppRunner.Run("connector", code, "start");
            Assert.True(result.exitCode == 0, result.output);
            Assert.Contains("result: 0", result.output);
            return result;
        }

        /// <summary>
        /// 清空 LabData 与起始时间，在迈瑞库中写入一个菌株（阿米卡星 MIC、环丙沙星 KB）并导入
        /// </summary>
        private static void ImportMrCase()
        {
            // Starting without a LabData file means the row counts below include only this import.
            File.Delete(AppRunner.LabDataFile);
            // Sets StartingTime to an empty value, so a time saved by an earlier test does not
            // carry into this import.
            AppRunner.Run("connector", "Mr", "settings", "StartingTime=");
            // Results are deleted before the cases they point to. The new case has CAM_DATA_STATE
            // 0 and MR_DATA_STATE 'NEW', with two results: AK by MIC and CIP by KB. Table and
            // column names are double-quoted because PostgreSQL folds unquoted identifiers to
            // lowercase.
            AppRunner.ExecuteSql("PostgreSQL", "mr", "DELETE FROM \"T_CASE_TESTRESULT\"; DELETE FROM \"T_CASE\"; "
                + "INSERT INTO \"T_CASE\" (\"ID\", \"ID_NUM\", \"PATIENT_ID\", \"NAME\", \"SEX\", \"AGE\", \"WARD_CODE\", \"WARD_NAME\", \"SPECIMEN_NUM\", \"SPECIMEN_TYPE\", \"SPECIMEN_NAME\", "
                + "\"SPECIMEN_CHECKIN_DATE\", \"ORGANISM_CODE\", \"ORGANISM_NAME\", \"CAM_DATA_STATE\", \"MR_DATA_STATE\", \"CREATE_BY\", \"CREATE_TIME\") "
                + $"VALUES ('{MrCase}', 'MR001', 'P001', '张三', '男', '35', 'ICU', '重症', 'S001', 'URINE', '尿', '2025-01-02 10:00', 'ECO', '大肠埃希菌', 0, 'NEW', 'mr', '2025-01-02 10:00'); "
                + "INSERT INTO \"T_CASE_TESTRESULT\" (\"CASE_ID\", \"ID_NUM\", \"SPECIMEN_NUM\", \"MR_ANTIBIOTIC_CODE\", \"MR_ANTIBIOTIC_CNNAME\", \"METHOD\", \"TEST_VALUE\", \"TEST_RESULT\", \"CREATE_TIME\") "
                + $"VALUES ('{MrCase}', 'MR001', 'S001', 'AK', '阿米卡星', 'MIC', '2', 'S', '2025-01-02 10:00'), ('{MrCase}', 'MR001', 'S001', 'CIP', '环丙沙星', 'KB', '25', 'S', '2025-01-02 10:00')");
            Start("Mr");
        }

        [Fact]
        public void MrWritesACaseWithMappedCodesAndMarksItRead()
        {
            ImportMrCase();

            // The connector must map URINE to ur and ECO to eco, set INSTRUMENT_MODE to MR and
            // FROM_INSTRUMENT to 1.
            Assert.Equal("MR001|P001|S001|ur|eco|MR|1", AppRunner.LabDataScalar("SELECT ID_NUM || '|' || PATIENT_ID || '|' || SPECIMEN_NUM || '|' || SPECIMEN_CODE || '|' || ORGANISM_CODE || '|' || INSTRUMENT_MODE || '|' || FROM_INSTRUMENT FROM T_DATA"));
            // AK by MIC becomes AMK_NM and CIP by KB becomes CIP_ND5. Rows are sorted in the
            // subquery so the joined string comes out in a fixed order.
            Assert.Equal("AMK_NM 2 S,CIP_ND5 25 S", AppRunner.LabDataScalar("SELECT GROUP_CONCAT(STD_FIELD_CODE || ' ' || TEST_VALUE || ' ' || TEST_RESULT) FROM (SELECT * FROM T_DATA_DETAILS ORDER BY STD_FIELD_CODE)"));
            // StartingTime moves forward to the time stored on the seeded case.
            Assert.Contains("StartingTime: 2025-01-02 10:00:00", AppRunner.Run("connector", "Mr", "settings").output);
            // 已读标记：第二次运行不再读取该菌株
            Assert.Contains("未发现任何需要处理的的病原菌数据", AppRunner.Run("connector", "Mr", "start").output);
        }

        [Fact]
        public void MrRemovesACaseFlaggedDeletedAndKeepsItsStartingTime()
        {
            ImportMrCase();
            // Flags the imported case as deleted and sets MR_UPDATE_TIME to the server's current
            // time. The run that follows must pick up the deletion.
            AppRunner.ExecuteSql("PostgreSQL", "mr", $"UPDATE \"T_CASE\" SET \"MR_DATA_STATE\" = 'DELETE', \"MR_UPDATE_TIME\" = now() WHERE \"ID\" = '{MrCase}'");

            var (_, output) = Start("Mr");

            // Deleting a case removes both the T_DATA row and its details. The saved StartingTime
            // stays the same.
            Assert.Contains("成功删除 1 条菌株数据。", output);
            Assert.Equal(0L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA"));
            Assert.Equal(0L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA_DETAILS"));
            Assert.Contains("StartingTime: 2025-01-02 10:00:00", AppRunner.Run("connector", "Mr", "settings").output);
        }

        [Fact]
        public void MrKeepsManualDetailsOnReimportAndDoesNotDeleteThem()
        {
            ImportMrCase();
            // Adds one manually entered ESBL detail (FROM_MANUAL 1, both other source flags 0) for
            // each T_DATA row; there is exactly one such row.
            ExecuteLabDataSql("INSERT INTO T_DATA_DETAILS (DATA_ID, ID_NUM, STD_FIELD_CODE, TEST_VALUE, FROM_INSTRUMENT, FROM_LIS, FROM_MANUAL) "
                + "SELECT ID, ID_NUM, 'ESBL', '+', 0, 0, 1 FROM T_DATA");
            // Returns CAM_DATA_STATE to the value it had when seeded, so the next run treats the
            // case as unread and imports it again.
            AppRunner.ExecuteSql("PostgreSQL", "mr", $"UPDATE \"T_CASE\" SET \"CAM_DATA_STATE\" = 0 WHERE \"ID\" = '{MrCase}'");

            var reimport = Start("Mr");
            Assert.Contains("成功合并", reimport.output);
            // 3 = the two instrument details plus the manual ESBL row. A reimport merges into the
            // details and keeps the manual one.
            Assert.Equal(3L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA_DETAILS"));

            AppRunner.ExecuteSql("PostgreSQL", "mr", $"UPDATE \"T_CASE\" SET \"MR_DATA_STATE\" = 'DELETE', \"MR_UPDATE_TIME\" = now() WHERE \"ID\" = '{MrCase}'");
            var delete = Start("Mr");
            // A case whose details include a row from another source is not deleted, so the case
            // and the manual detail both stay.
            Assert.Contains("该菌株有药敏数据来源于其他药敏仪器，不允许删除。", delete.output);
            Assert.Equal(1L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA"));
            Assert.Equal(1L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA_DETAILS WHERE FROM_MANUAL = 1"));
        }

        [Fact]
        public void ZalrerelWritesIsolatesOnceAndMarksTheSamplesRead()
        {
            File.Delete(AppRunner.LabDataFile);
            AppRunner.Run("connector", "Zalrerel", "settings", "StartingTime=");
            // Seeds two unread samples (Updated 0). Sample 1001 has an identification, AK and CIP
            // drug results and a phenotype code XYZ. Sample 1002 has only a mass-spectrometry
            // identification and a MEM drug result.
            AppRunner.ExecuteSql("MariaDB", "zalrerel", "DELETE FROM lis_result; DELETE FROM lis_application; "
                + "INSERT INTO lis_application (SampleIndex, SPEC_NUM, PATIENT_ID, FULL_NAME, AGE, SEX, WARD, Specimen, SendDate, SPEC_DATE, Updated, UpdateDate) "
                + "VALUES (1001, 'S100', 'P100', '王五', '45', '男', 'ICU', 'urine', '2025-02-01 09:00', '2025-02-01 08:00', 0, '2025-02-01 10:00'), "
                + "(1002, 'S200', 'P200', '赵六', '50', '女', 'ICU', 'blood', '2025-02-01 09:00', '2025-02-01 08:00', 0, '2025-02-01 10:00'); "
                + "INSERT INTO lis_result (ID, SampleIndex, Remark, IdResult, MSResult, AstDrugResult, AstPhenoResult, DATE_DATA, Updated, UpdateDate) "
                + "VALUES (7, 1001, 'R', 'BT1,1,CARD1,大肠埃希菌,ECO,G-,纯,10^5|', NULL, '2,CARD2,AST-GN,ECO,AK,2,A,S,16&32&64,1|2,CARD2,AST-GN,ECO,CIP,0.25,A,S,1&2&4,1|', "
                + "'2,CARD2,XYZ|', '2025-02-01S,接1次,2025-02-02|', 0, '2025-02-01 10:00'), "
                // 只有质谱识别结果的样本
                + "(8, 1002, NULL, NULL, 'T1,A1,肺炎克雷伯菌,MS,9.9,BT2,KPN,G-,纯,10^5|', '2,CARD3,AST-GN,KPN,MEM,0.5,A,S,1&2&4,1|', NULL, NULL, 0, '2025-02-01 10:00')");

            var (_, output) = Start("Zalrerel");

            // Each isolate is printed as the specimen number plus "-1", patient, specimen,
            // specimen code, organism code and mode DL, followed by indented details. Here CIP is
            // a MIC value, so it maps to CIP_NM rather than the KB code.
            Assert.Contains("  S100-1\tP100\tS100\tur\teco\tDL\n    AMK_NM\t2\tS\n    CIP_NM\t0.25\tS", output);
            // The organism for 1002 comes from the mass-spectrometry result alone.
            Assert.Contains("  S200-1\tP200\tS200\tbl\tkpn\tDL\n    MEM_NM\t0.5\tS", output);
            // The UID combines SampleIndex 1001, result ID 7 and the isolate number S100-1.
            Assert.Equal("1001-7-S100-1", AppRunner.LabDataScalar("SELECT INSTRUMENT_DATA_UID FROM T_DATA WHERE ID_NUM = 'S100-1'"));
            // 未映射的表型代码以仪器代码写入，标准字段为空
            Assert.Equal("XYZ||+", AppRunner.LabDataScalar("SELECT INSTRUCMENT_ANTI_CODE || '|' || STD_FIELD_CODE || '|' || TEST_RESULT FROM T_DATA_DETAILS WHERE METHOD = 'DETECT'"));
            // The connector's run reports the Transmitting state.
            Assert.Contains("state: Transmitting", output);

            // Bumps UpdateDate only on result rows that carry CARSS_ReadDate. The counts that
            // follow require the second run to add nothing.
            AppRunner.ExecuteSql("MariaDB", "zalrerel", "UPDATE lis_result SET UpdateDate = NOW() WHERE SampleIndex = 1001 AND CARSS_ReadDate IS NOT NULL");
            Start("Zalrerel");
            Assert.Equal(2L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA"));
            // 4 = AMK, CIP and XYZ for S100 plus MEM for S200.
            Assert.Equal(4L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA_DETAILS"));
        }

        [Fact]
        public void ZalrerelReadsUpToTheResultTimeAndFetchesASampleWithOnlyASendDate()
        {
            File.Delete(AppRunner.LabDataFile);
            AppRunner.Run("connector", "Zalrerel", "settings", "StartingTime=");
            // The result row's UpdateDate is later than the application's UpdateDate.
            AppRunner.ExecuteSql("MariaDB", "zalrerel", "DELETE FROM lis_result; DELETE FROM lis_application; "
                + "INSERT INTO lis_application (SampleIndex, SPEC_NUM, PATIENT_ID, SendDate, UpdateDate) VALUES (1001, 'S100', 'P100', '2025-02-01 09:00', '2025-02-01 10:00'); "
                + "INSERT INTO lis_result (ID, SampleIndex, IdResult, AstDrugResult, UpdateDate) "
                + "VALUES (7, 1001, 'BT1,1,CARD1,大肠埃希菌,ECO,G-,纯,10^5|', '2,CARD2,AST-GN,ECO,AK,2,A,S,16&32&64,1|', '2025-02-05 11:30')");
            Start("Zalrerel");
            // StartingTime takes the later time, from lis_result, not the time from
            // lis_application.
            Assert.Contains("StartingTime: 2025-02-05 11:30:00", AppRunner.Run("connector", "Zalrerel", "settings").output);

            // A second run with no newer rows fetches nothing and leaves just one
            // T_INSTRUMENT_DATAFILE row.
            Assert.Contains("未发现任何需要抓取的数据", Start("Zalrerel").output);
            Assert.Equal(1L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_INSTRUMENT_DATAFILE"));

            // Sample 1002 has a SendDate but no UpdateDate on either table, and it must still be
            // fetched. It has two identifications but only one drug result, and an empty phenotype
            // entry.
            AppRunner.ExecuteSql("MariaDB", "zalrerel", "INSERT INTO lis_application (SampleIndex, SPEC_NUM, PATIENT_ID, SendDate) VALUES (1002, 'S200', 'P200', '2025-02-06 09:00'); "
                // 两个鉴定结果，药敏表型为空
                + "INSERT INTO lis_result (ID, SampleIndex, IdResult, AstDrugResult, AstPhenoResult) VALUES (8, 1002, 'BT2,1,CARD1,大肠埃希菌,ECO,G-,纯,10^5|BT3,1,CARD1,肺炎克雷伯菌,KPN,G-,纯,10^5|', "
                + "'2,CARD3,AST-GN,ECO,AK,4,A,S,16&32&64,1|', '2,CARD3,|')");
            Start("Zalrerel");
            // Only S200-1 may appear for the new sample, with no second isolate for its other
            // identification.
            Assert.Equal("S100-1,S200-1", AppRunner.LabDataScalar("SELECT GROUP_CONCAT(ID_NUM) FROM (SELECT ID_NUM FROM T_DATA ORDER BY ID_NUM)"));
        }

        [Theory]
        [InlineData("Mr", "DbServer.Database")]
        [InlineData("Zalrerel", "DbServer.Database")]
        public void SettingsAreReadAndWritten(string code, string key)
        {
            var original = AppRunner.Run("connector", code, "settings").output;
            try
            {
                // Writing key=other echoes the new value, and a separate settings call must read
                // it back.
                Assert.Contains($"{key}: other", AppRunner.Run("connector", code, "settings", key + "=other").output);
                var read = AppRunner.Run("connector", code, "settings").output;
                Assert.Contains($"{key}: other", read);
                // The two connectors name the user key differently (UserID or Username). The
                // Replace call lets a single check cover both.
                Assert.Contains("DbServer.Username: lis", read.Replace("DbServer.UserID", "DbServer.Username"));
            }
            finally
            {
                // Runs even when an assertion fails, putting back the database name each connector
                // uses in the other tests.
                AppRunner.Run("connector", code, "settings", key + (code == "Mr" ? "=mr" : "=zalrerel"));
            }
        }
    }
}

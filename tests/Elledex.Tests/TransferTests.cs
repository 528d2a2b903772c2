/*
 * Drives the launcher's "transfer <id> ..." commands against both the MariaDB and PostgreSQL
 * exchange databases, named lis_exchange. Most tests first call Reset, which rebuilds the schema,
 * loads the five demo cases and deletes the LabData file. Each test then changes rows with
 * ExecuteSql where needed, runs a command, and checks the printed counts and the rows written to
 * LabData through LabDataScalar. State-changing commands such as merge and remove are chained
 * within a test, so their order matters.
 */
using System.IO;
using Xunit;

namespace Elledex.Tests
{
    /// <summary>
    /// LIS 数据交换插件，经启动程序运行，连接本机的 MariaDB 与 PostgreSQL。
    /// </summary>
    public class TransferTests
    {
        /// <summary>
        /// Demo case whose ID_NUM is S20210331A000011-1 and which carries 17 results.
        /// </summary>
        private const string FirstCase = "1C95A37A-56BA-46BA-AEDE-46567433B5BE";

        /// <summary>
        /// 重建交换库并写入演示数据（5 个病例），清空 LabData
        /// </summary>
        private static void Reset(string transferId)
        {
            // "init force" rebuilds the schema even when tables exist; "demo add" then loads the
            // five cases.
            Assert.Contains("init: Success", AppRunner.Run("transfer", transferId, "init", "force").output);
            Assert.Contains("demo data: True", AppRunner.Run("transfer", transferId, "demo", "add").output);
            File.Delete(AppRunner.LabDataFile);
        }

        private static void ExecuteSql(string transferId, string sqlText)
        {
            AppRunner.ExecuteSql(transferId, "lis_exchange", sqlText);
        }

        [Theory]
        [InlineData("MariaDB")]
        [InlineData("PostgreSQL")]
        public void ConnectInitialisesABlankDatabase(string transferId)
        {
            // Removing the three tables leaves a blank database. A plain "connect" only reports
            // that initialisation is needed, while "connect init" creates the schema with no data.
            AppRunner.Run("transfer", transferId, "init", "force");
            ExecuteSql(transferId, "DROP TABLE T_CASE_TESTRESULT; DROP TABLE T_CASE; DROP TABLE T_VERSION");

            Assert.Contains("connect: NeedInitializeDatabase", AppRunner.Run("transfer", transferId, "connect").output);
            var (exitCode, output) = AppRunner.Run("transfer", transferId, "connect", "init");

            Assert.True(exitCode == 0, output);
            Assert.Contains("connect: AutoInitializeDatabaseSuccess", output);
            Assert.Contains("check: VersionIsEqualNoData", output);
        }

        [Theory]
        [InlineData("MariaDB")]
        [InlineData("PostgreSQL")]
        public void DemoDataIsAddedAndCleared(string transferId)
        {
            Reset(transferId);
            Assert.Contains("count: 5", AppRunner.Run("transfer", transferId, "count").output);

            // Adding with "clear" still counts 5 rather than 10, so the demo cases are replaced,
            // not duplicated.
            Assert.Contains("demo data: True", AppRunner.Run("transfer", transferId, "demo", "add", "clear").output);
            Assert.Contains("count: 5", AppRunner.Run("transfer", transferId, "count").output);

            Assert.Contains("demo data: False", AppRunner.Run("transfer", transferId, "demo", "clear").output);
            Assert.Contains("count: 0", AppRunner.Run("transfer", transferId, "count").output);
        }

        [Theory]
        [InlineData("MariaDB")]
        [InlineData("PostgreSQL")]
        public void RetrieveTopNReturnsWholeCases(string transferId)
        {
            Reset(transferId);

            // Arguments are the state to filter on and the number of cases to return.
            var (exitCode, output) = AppRunner.Run("transfer", transferId, "retrieve", "state", "NotProcessed", "2");

            Assert.True(exitCode == 0, output);
            Assert.Contains("cases: 2", output);
            // The first case row lists its fields tab-separated and ends with its result count;
            // the other case has 12 results.
            Assert.Contains(FirstCase + "\tS20210331A000011-1\t2021033100001\t欧阳丽\tf\t33\tbl\teco\t0\t0\tresults: 17", output);
            Assert.Contains("\tresults: 12", output);
        }

        [Theory]
        [InlineData("MariaDB")]
        [InlineData("PostgreSQL")]
        public void MergeWritesCasesIntoLabDataAndMarksThem(string transferId)
        {
            Reset(transferId);
            // 字段代码不在标准字段表中的已知抗生素：按抗生素更正字段代码，名称取其中文名
            ExecuteSql(transferId, "UPDATE T_CASE_TESTRESULT SET FIELD_CODE = 'VAN_X' WHERE ID_NUM = 'S20210331A000011-1' AND ANTIBIOTIC_CODE = 'VAN'");

            // Merges two cases: 17 + 12 results give the 29 detail rows checked below.
            var (exitCode, output) = AppRunner.Run("transfer", transferId, "merge", "2");

            Assert.True(exitCode == 0, output);
            Assert.Contains("标本名称由“血液”更正为“血”", output);
            Assert.Contains("成功: 流水号 S20210331A000011-1 数据处理成功。", output);
            Assert.Contains("merged: 2", output);
            Assert.Contains("state written: 2", output);
            Assert.Equal(2L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA"));
            Assert.Equal(29L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA_DETAILS"));
            Assert.Equal("bl|eco|大肠埃希菌|adu", AppRunner.LabDataScalar("SELECT SPECIMEN_CODE || '|' || ORGANISM_CODE || '|' || ORGANISM_LOCALNAME || '|' || PATIENT_AGE_TYPE FROM T_DATA WHERE ID_NUM = 'S20210331A000011-1'"));
            Assert.Equal("15|R", AppRunner.LabDataScalar("SELECT TEST_VALUE || '|' || TEST_RESULT FROM T_DATA_DETAILS WHERE ID_NUM = 'S20210331A000011-1' AND STD_FIELD_CODE = 'AMK_ND30'"));
            // The altered field code VAN_X comes back as VAN_ND30 with the Chinese name, and no
            // antibiotic-name correction is logged.
            Assert.Equal("VAN_ND30|万古霉素", AppRunner.LabDataScalar("SELECT STD_FIELD_CODE || '|' || ANTI_NAME FROM T_DATA_DETAILS WHERE ID_NUM = 'S20210331A000011-1' AND ANTI_CODE = 'VAN'"));
            Assert.DoesNotContain("抗生素名称“万古霉素”更正为", output);
            // Both merged cases are now marked Processed in the exchange database.
            Assert.Contains("count: 2", AppRunner.Run("transfer", transferId, "count", "Processed").output);
        }

        [Theory]
        [InlineData("MariaDB")]
        [InlineData("PostgreSQL")]
        public void MergeSkipsDeletedCasesAndRemoveDeletesThem(string transferId)
        {
            Reset(transferId);
            AppRunner.Run("transfer", transferId, "merge", "2");
            // The first case was merged above; marking it DEL with CAM_DATA_STATE 0 queues it for
            // removal.
            ExecuteSql(transferId, $"UPDATE T_CASE SET LIS_DATA_STATE = 'DEL', CAM_DATA_STATE = 0 WHERE ID = '{FirstCase}'");

            var merge = AppRunner.Run("transfer", transferId, "merge");
            // The merge with no limit picks up the three remaining cases and skips the deleted
            // one.
            Assert.Contains("merged: 3", merge.output);
            Assert.Contains("state written: 3", merge.output);

            var (exitCode, output) = AppRunner.Run("transfer", transferId, "remove");
            Assert.True(exitCode == 0, output);
            Assert.Contains("removed: 1", output);
            // 2 merged earlier + 3 now - 1 removed = 4 rows, and the removed case is gone.
            Assert.Equal(4L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA"));
            Assert.Equal(0L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA WHERE ID_NUM = 'S20210331A000011-1'"));
            Assert.Contains("count: 0", AppRunner.Run("transfer", transferId, "count", "NotProcessed").output);
        }

        [Theory]
        [InlineData("MariaDB")]
        [InlineData("PostgreSQL")]
        public void WriteStateIsCountedByState(string transferId)
        {
            Reset(transferId);

            // Arguments are the new state, a message and the case id.
            Assert.Contains("written: 1", AppRunner.Run("transfer", transferId, "state", "Error", "bad", FirstCase).output);

            Assert.Contains("count: 1", AppRunner.Run("transfer", transferId, "count", "Error").output);
            // Moving one case to Error leaves 4 of the 5 demo cases NotProcessed.
            Assert.Contains("count: 4", AppRunner.Run("transfer", transferId, "count", "NotProcessed").output);
        }

        [Theory]
        [InlineData("MariaDB")]
        [InlineData("PostgreSQL")]
        public void WardMappingsComeFromTheCases(string transferId)
        {
            Reset(transferId);

            var (exitCode, output) = AppRunner.Run("transfer", transferId, "wards");

            Assert.True(exitCode == 0, output);
            // Each of the five cases yields a ward mapping; the HXK line shows code, name and the
            // two mapped codes.
            Assert.Contains("ward: 5", output);
            Assert.Contains("  HXK\t呼吸内科\tres\tres", output);
            Assert.Contains("carss: 5", output);
            Assert.Contains("cfdss: 5", output);
        }

        [Fact]
        public void SettingsAreReadAndWritten()
        {
            // Strips the "ConnectionString: " prefix from the trimmed output to keep the current
            // value for the finally block.
            var original = AppRunner.Run("transfer", "PostgreSQL", "settings").output.Trim().Substring("ConnectionString: ".Length);
            try
            {
                var written = AppRunner.Run("transfer", "PostgreSQL", "settings", "Host=127.0.0.1;Database=other");
                Assert.Contains("ConnectionString: Host=127.0.0.1;Database=other", written.output);
                Assert.Contains("ConnectionString: Host=127.0.0.1;Database=other", AppRunner.Run("transfer", "PostgreSQL", "settings").output);
            }
            finally
            {
                AppRunner.Run("transfer", "PostgreSQL", "settings", original);
            }
        }

        [Theory]
        [InlineData("MariaDB")]
        [InlineData("PostgreSQL")]
        public void AnIncompatibleVersionWithDataIsNotInitialised(string transferId)
        {
            Reset(transferId);
            // Setting an old version while data is present makes connect and plain init refuse to
            // rebuild, and the five cases stay in place.
            ExecuteSql(transferId, "UPDATE T_VERSION SET VERSION = '0.9'");

            var connect = AppRunner.Run("transfer", transferId, "connect").output;
            Assert.Contains("connect: VersionIsNotCompatible", connect);
            Assert.Contains("check: VersionIsNotCompatibleWithData", connect);
            Assert.Contains("init: NeedUpgradeWithData", AppRunner.Run("transfer", transferId, "init").output);
            Assert.Contains("count: 5", AppRunner.Run("transfer", transferId, "count").output);
        }

        [Fact]
        public void ACaseWithANullRequiredColumnStopsTheMerge()
        {
            Reset("PostgreSQL");
            // The NOT NULL constraint is dropped first so that the null ward name can be stored.
            // This PostgreSQL syntax is why the test runs only there.
            ExecuteSql("PostgreSQL", $"ALTER TABLE T_CASE ALTER COLUMN WARD_NAME DROP NOT NULL; UPDATE T_CASE SET WARD_NAME = NULL WHERE ID = '{FirstCase}'");

            var (exitCode, output) = AppRunner.Run("transfer", "PostgreSQL", "merge", "1");

            // A null required column stops the merge with exit code 1.
            Assert.Equal(1, exitCode);
            Assert.Contains("发现 T_CASE 关键必填字段为 null", output);
        }
    }
}

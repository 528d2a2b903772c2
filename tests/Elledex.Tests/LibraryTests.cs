/*
 * Calls library helpers directly in the test process: age categories, WHONET day counting, drug
 * group scoring, the SQLite helpers and factory, DataSet CSV export and compression, and ID card
 * numbers. Each test builds its own data, temporary file or in-memory database and shares nothing
 * with the others.
 */
using Elledex.Convention.Models;
using Elledex.Sqlite;
using Elledex.Whonet;
using Lanrevex.Data;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;
using Xunit;

namespace Elledex.Tests
{
    public class LibraryTests
    {
        [Theory]
        [InlineData("", "unk")]
        [InlineData("abc", "unk")]
        [InlineData("10d", "new")]
        [InlineData("0m", "new")]
        [InlineData("3m", "ped")]
        [InlineData("2w", "new")]
        [InlineData("0", "oth")]
        [InlineData("35", "adu")]
        [InlineData("70y", "ger")]
        [InlineData("150", "unk")]
        public void AgeTypeHelperGivesTheAgeCategory(string age, string expected)
        {
            // From the cases: empty or non-numeric input gives unk, as does 150, which is out of
            // range. Days, weeks and 0 months give new, 3m gives ped, a bare 0 gives oth, 35 gives
            // adu and 70y gives ger.
            Assert.Equal(expected, AgeTypeHelper.GetAgeTypeByAgeValue(age));
        }

        [Fact]
        public void WhoDataSummaryCountsRecordsByDay()
        {
            var summary = new WhoDataSummary();
            Assert.Equal(1, summary.IncDayCount(new DateTime(2025, 3, 1, 8, 0, 0)));
            // Two times on the same date count toward the same day, so the second call returns 2.
            Assert.Equal(2, summary.IncDayCount(new DateTime(2025, 3, 1, 14, 30, 0)));
        }

        [Fact]
        public void ADrugGroupLosesItsMissingShare()
        {
            // 3 of 4 organisms filled leaves a quarter missing. With FullScore 2 that quarter is
            // 0.5. The same group sits in both dictionaries, which fits the expected score 2 − 0.5
            // − 0.5 = 1.0.
            var group = new ShangHaiOrganismDrugGroupItemAnalyzeResult { Data = new DrugGroupItemModel(), OrganismCount = 4, FilledCount = 3 };
            var result = new ShangHaiOrganismDrugGroupAnalyzeResult { FullScore = 2 };
            result.DrugGroupItems.Add("G1", group);
            result.SpecialDrugGroupItems.Add("S1", group);

            Assert.Equal(1.0, result.Score);
            // The second deduction cause must state the 0.5 deduction.
            Assert.Contains("应扣除 0.5 分", result.GetDeductScoreCauses()[1]);
        }

        [Fact]
        public void SqliteHelperWritesAndReadsATable()
        {
            var fileName = Path.GetTempFileName();
            // Only a free name is kept, so CreateDatabase creates the file from nothing; 0 means
            // success.
            File.Delete(fileName);
            Assert.Equal(0, SqliteHelper.CreateDatabase(fileName));
            using (var connection = SqliteHelper.Open(fileName))
            {
                var table = new DataTable("T_ORG");
                table.Columns.Add("CODE", typeof(string));
                table.Columns.Add("COUNT", typeof(int));
                table.Rows.Add("eco", 3);
                table.Rows.Add("kpn", 5);
                // The DataTable name becomes the SQLite table name, as the GetTables check below
                // confirms.
                SqliteHelper.WriteDataToDb(table, connection);

                var read = SqliteHelper.GetData("SELECT CODE FROM T_ORG WHERE COUNT = 5", connection);
                Assert.Equal("kpn", read.Rows[0]["CODE"]);
                Assert.Contains("T_ORG", SqliteHelper.GetTables(connection).ToArray());
            }
            // Runs after the using block has closed the connection to the file.
            Assert.Equal(0, SqliteHelper.RemoveDatabase(fileName));
        }

        [Fact]
        public void DataSetHelperExportsCsvAndRoundTripsCompression()
        {
            var table = new DataTable("T");
            table.Columns.Add("CODE");
            table.Columns.Add("VALUE");
            table.Rows.Add("AMK", DBNull.Value);
            table.Rows.Add("CIP", "0.25");

            var stream = new MemoryStream();
            // With the header flag true, the first line holds the column names, and DBNull is
            // written as an empty field ("AMK,").
            DataSetHelper.ExportToCsv(table, stream, ',', true);
            var lines = new StreamReader(new MemoryStream(stream.ToArray()), Encoding.Default).ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "CODE,VALUE", "AMK,", "CIP,0.25" }, lines);

            var dataSet = new DataSet("S");
            dataSet.Tables.Add(table.Copy());
            var restored = new DataSet();
            // The compressed buffer must restore the table under its original name, with its
            // values.
            DataSetHelper.DecompressFromBuf(restored, DataSetHelper.CompressToBuf(dataSet));
            Assert.Equal("0.25", restored.Tables["T"].Rows[1]["VALUE"]);
        }

        [Fact]
        public void IdCardHelperConvertsAndChecksIdNumbers()
        {
            // The 15-digit form gains the century 19 and the check character X; the reverse call
            // drops both.
            Assert.Equal("11010519491231002X", IdCardHelper.IDCard15ToIDCard18("110105491231002"));
            Assert.Equal("110105491231002", IdCardHelper.IDCard18ToIDCard15("11010519491231002X"));
            Assert.Equal("X", IdCardHelper.GetIDCardVerifyCode("11010519491231002"));
            // The 17th digit, 2, is even, and the helper returns 0 for it.
            Assert.Equal(0, IdCardHelper.GetSexFromIdCard("11010519491231002X"));
            // Returns 1 on success and gives the birth date through the out parameter.
            Assert.Equal(1, IdCardHelper.GetBirthDateFromIdCard("11010519491231002X", out var birthDate));
            Assert.Equal(new DateTime(1949, 12, 31), birthDate);
            Assert.Equal(1, IdCardHelper.VerifyIdCard("11010519491231002X", false, birthDate));
            // A 10-character number fails with -1. Passing true as the second argument turns the
            // same valid number into -4.
            Assert.Equal(-1, IdCardHelper.VerifyIdCard("1101051949", false, birthDate));
            Assert.Equal(-4, IdCardHelper.VerifyIdCard("11010519491231002X", true, birthDate));

            // 带空格的号码不是 15 或 18 位
            Assert.False(IdCardHelper.VerifyIdCardLength(" 110105491231002"));
            // A leading space makes the number neither 15 nor 18 characters long, and
            // GetDoubleIDCard throws instead of returning a code.
            Assert.ThrowsAny<Exception>(() => IdCardHelper.GetDoubleIDCard(" 110105491231002", out _, out _));
        }

        [Fact]
        public void SqliteDbFactoryRunsSqlAndFillsTables()
        {
            // An in-memory database exists only while this connection is open, so all the steps
            // stay inside one using block.
            using (var connection = new SQLiteConnection("Data Source=:memory:"))
            {
                connection.Open();
                var factory = new SqliteTraditionalDbFactory(connection);
                // The statements run in order, so the table exists before the inserts.
                factory.ExecuteSqlArray(new[] { "CREATE TABLE T (CODE TEXT)", "INSERT INTO T VALUES ('eco')", "INSERT INTO T VALUES ('kpn')" });

                var table = new DataTable();
                factory.FillDataTableBySqlText("SELECT CODE FROM T ORDER BY CODE", table);
                Assert.Equal(2, table.Rows.Count);
                Assert.Equal("kpn", table.Rows[1]["CODE"]);
                // 本机时间（scripts/test.sh 在东八区运行测试）
                Assert.InRange((factory.GetServerTime() - DateTime.Now).TotalMinutes, -1, 1);

                var insert = factory.NewSqlTextCommand("INSERT INTO T VALUES (@code)");
                factory.NewAndAddDbParameter(insert, "@code", SqlDbType.NVarChar, "007");
                insert.ExecuteNonQuery();
                // The parameter keeps "007" as text, and MIN compares text, so '007' sorts before
                // 'eco' and 'kpn'.
                Assert.Equal("007", factory.NewSqlTextCommand("SELECT MIN(CODE) FROM T").ExecuteScalar());
            }
        }
    }
}

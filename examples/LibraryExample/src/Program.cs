// 库的示例：不经插件，直接调用 Lanrevex.Data、Elledex.Sqlite 与 Elledex.Whonet 的公开方法，并打印它们返回的结果。
using Elledex.Sqlite;
using Elledex.Whonet;
using Lanrevex.Data;
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Text;

namespace LibraryExample
{
    public static class Program
    {
        public static int Main()
        {
            // UTF-8 without a byte order mark, so the Chinese text is written as UTF-8 and no BOM
            // bytes come before the first output.
            Console.OutputEncoding = new UTF8Encoding(false);
            // The sections run in order and the first exception stops the rest. Its message goes
            // to stderr and the exit code is 1; a full run returns 0.
            try
            {
                IdCards();
                DataSets();
                Sqlite();
                AgeTypes();
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("error: " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// 身份证号：15 位转 18 位，性别，出生日期
        /// </summary>
        private static void IdCards()
        {
            IdCardHelper.GetDoubleIDCard("110105491231002", out var idCard15, out var idCard18);
            Console.WriteLine($"id card: {idCard15} -> {idCard18}");
            // Only a return value of 1 prints 男; any other value prints 女.
            Console.WriteLine("sex: " + (IdCardHelper.GetSexFromIdCard(idCard18) == 1 ? "男" : "女"));
            IdCardHelper.GetBirthDateFromIdCard(idCard18, out var birthDate);
            Console.WriteLine("birth date: " + birthDate.ToString("yyyy-MM-dd"));
        }

        /// <summary>
        /// 小表导出为 CSV；DataSet 压缩后再解压
        /// </summary>
        private static void DataSets()
        {
            var table = new DataTable("T_RESULT");
            table.Columns.Add("ANTI_CODE");
            table.Columns.Add("TEST_VALUE");
            table.Rows.Add("AMK", "2");
            table.Rows.Add("CIP", "0.25");

            // ToArray copies every written byte whatever the stream position, so the CSV can be
            // read back without rewinding.
            var stream = new MemoryStream();
            DataSetHelper.ExportToCsv(table, stream, ',', true);
            Console.Write("csv:" + Environment.NewLine + new StreamReader(new MemoryStream(stream.ToArray()), Encoding.Default).ReadToEnd());

            var dataSet = new DataSet("S");
            // A DataTable can belong to only one DataSet at a time, and from here on this table
            // belongs to dataSet.
            dataSet.Tables.Add(table);
            var buffer = DataSetHelper.CompressToBuf(dataSet);
            var restored = new DataSet();
            DataSetHelper.DecompressFromBuf(restored, buffer);
            // Rows[1] is the second row added, the CIP row, so this line shows whether its
            // TEST_VALUE survived the compress and decompress round trip.
            Console.WriteLine($"compressed: {buffer.Length} bytes, restored: {restored.Tables["T_RESULT"].Rows.Count} rows, CIP = {restored.Tables["T_RESULT"].Rows[1]["TEST_VALUE"]}");
        }

        /// <summary>
        /// 内存中的 SQLite 库：建表，带参数插入与查询（含文本参数）
        /// </summary>
        private static void Sqlite()
        {
            // An ":memory:" database exists only while this connection is open, so creating the
            // table, inserting and querying all happen inside this using block.
            using (var connection = new SQLiteConnection("Data Source=:memory:"))
            {
                connection.Open();
                var factory = new SqliteTraditionalDbFactory(connection);
                factory.ExecuteSqlArray(new[] { "CREATE TABLE T_ORGANISM (CODE TEXT, NAME TEXT, ISOLATES INTEGER)" });
                foreach (var (code, name, isolates) in new[] { ("eco", "大肠埃希菌", 12), ("007", "肺炎克雷伯菌", 3) })
                {
                    // Each row gets a new command with its own three parameters, so the values
                    // never become part of the SQL text.
                    var insert = factory.NewSqlTextCommand("INSERT INTO T_ORGANISM (CODE, NAME, ISOLATES) VALUES (@code, @name, @isolates)");
                    factory.NewAndAddDbParameter(insert, "@code", SqlDbType.NVarChar, code);
                    factory.NewAndAddDbParameter(insert, "@name", SqlDbType.NVarChar, name);
                    factory.NewAndAddDbParameter(insert, "@isolates", SqlDbType.Int, isolates);
                    insert.ExecuteNonQuery();
                }

                // With @min = 1 both rows pass (12 and 3 isolates). ORDER BY CODE compares text,
                // so "007" sorts before "eco" because digits come before letters.
                var select = factory.NewSqlTextCommand("SELECT CODE, NAME, ISOLATES FROM T_ORGANISM WHERE ISOLATES >= @min ORDER BY CODE");
                factory.NewAndAddDbParameter(select, "@min", SqlDbType.Int, 1);
                var rows = new DataTable();
                factory.BuildAdapter(select).Fill(rows);
                foreach (DataRow row in rows.Rows)
                {
                    Console.WriteLine($"sqlite: {row["CODE"]}\t{row["NAME"]}\t{row["ISOLATES"]}");
                }
            }
        }

        /// <summary>
        /// WHONET 年龄分类
        /// </summary>
        private static void AgeTypes()
        {
            // The last sample is an empty string, so the output also covers an age with no value.
            foreach (var age in new[] { "10d", "3m", "35", "70y", "" })
            {
                Console.WriteLine($"age type: '{age}' -> {AgeTypeHelper.GetAgeTypeByAgeValue(age)}");
            }
        }
    }
}

using Elledex.Common;
using Elledex.Convention.Services;
using Elledex.InstrumentConnector;
using Elledex.InstrumentConnector.Models;
using Elledex.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace MainApp
{
    /// <summary>
    /// connector &lt;Id 或 Code&gt; info | settings [key=value ...] | start | close：仪器连接器的作业。
    /// </summary>
    public static class ConnectorCommands
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: connector <id|code> info | settings [key=value ...] | start | close");
                return 2;
            }
            var connector = Program.FindPlugins<IInstrumentConnector>().FirstOrDefault(c => c.GetRegisterInfo().Id.ToString().Equals(args[0], StringComparison.OrdinalIgnoreCase)
                || string.Equals(c.GetRegisterInfo().Code, args[0], StringComparison.OrdinalIgnoreCase));
            if (connector == null)
            {
                Console.Error.WriteLine("no connector " + args[0]);
                return 2;
            }

            switch (args[1])
            {
                case "info":
                    var info = connector.GetRegisterInfo();
                    Console.WriteLine($"Id: {info.Id}\nCode: {info.Code}\nName: {info.Name}\nInstrument: {info.InstrumentName}\nVersion: {info.Version}\n"
                        + $"PublishDate: {info.PublishDate:yyyy-MM-dd}\nProvider: {info.Provider}\nCheckNum: {info.CheckNum}\nState: {connector.GetState()}");
                    return 0;
                case "settings":
                    if (args.Length > 2)
                    {
                        var items = new Dictionary<string, string>();
                        foreach (var pair in args.Skip(2).Select(a => a.Split(new[] { '=' }, 2)))
                        {
                            items[pair[0]] = pair[1];
                        }
                        connector.WriteConfig(new InstrumentConnectorConfig { Items = items });
                    }
                    foreach (var item in connector.ReadConfig().Items)
                    {
                        Console.WriteLine($"{item.Key}: {item.Value}");
                    }
                    return 0;
                case "start":
                    connector.InitResources(ServiceProvider.GetService<IMainAppChannel>());
                    Print(connector, connector.Start(WriteLog, Progress));
                    PrintLabData();
                    return 0;
                case "close":
                    Print(connector, connector.Close(WriteLog, Progress));
                    return 0;
                default:
                    Console.Error.WriteLine("unknown command " + args[1]);
                    return 2;
            }
        }

        private static void WriteLog(string logType, string message, int currentPos, int length, object data)
        {
            Console.WriteLine($"log {logType}: {message}");
        }

        private static void Progress(InstrumentConnectorState state, int currentPos, int length)
        {
            Console.WriteLine($"progress {state} {currentPos}/{length}");
        }

        private static void Print(IInstrumentConnector connector, InstrumentConnectorResult result)
        {
            Console.WriteLine($"result: {result.Result} {result.Message}");
            Console.WriteLine("state: " + connector.GetState());
        }

        /// <summary>
        /// 列出 UserData\LabData.cdb 中来自仪器的菌株及其明细
        /// </summary>
        private static void PrintLabData()
        {
            using (var connection = SqliteHelper.Open(DataFiles.LabDataFileName))
            {
                var files = SqliteHelper.GetData("SELECT COUNT(*) FROM T_INSTRUMENT_DATAFILE", connection).Rows[0][0];
                Console.WriteLine("data files: " + files);
                var data = SqliteHelper.GetData("SELECT ID, ID_NUM, PATIENT_ID, SPECIMEN_NUM, SPECIMEN_CODE, ORGANISM_CODE, INSTRUMENT_MODE FROM T_DATA WHERE FROM_INSTRUMENT = 1 ORDER BY ID_NUM", connection);
                Console.WriteLine("T_DATA: " + data.Rows.Count);
                foreach (DataRow row in data.Rows)
                {
                    Console.WriteLine("  " + string.Join("\t", row.ItemArray.Skip(1)));
                    var command = new SQLiteCommand("SELECT STD_FIELD_CODE, TEST_VALUE, TEST_RESULT FROM T_DATA_DETAILS WHERE DATA_ID = @dataId ORDER BY DISPLAY_ORDER1, ID", connection);
                    command.Parameters.AddWithValue("@dataId", row["ID"]);
                    var details = SqliteHelper.FastGetData(command);
                    foreach (DataRow detail in details.Rows)
                    {
                        Console.WriteLine("    " + string.Join("\t", detail.ItemArray));
                    }
                }
            }
        }
    }
}

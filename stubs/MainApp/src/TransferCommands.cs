using Elledex.Common;
using Elledex.Convention.Services;
using Elledex.LisDataTransfer;
using Elledex.LisDataTransfer.Modes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MainApp
{
    /// <summary>
    /// transfer &lt;transferId&gt; &lt;command&gt; ...：LIS 数据交换插件的作业，输出插件的返回值。
    /// </summary>
    public static class TransferCommands
    {
        private const string Usage = "usage: transfer <id> settings [connectionString] | connect [init] | init [force] | demo add|has|clear"
            + " | count [state] | retrieve all|state|keys ... | wards | merge [topX] | remove | state <state> <message> <key>...";

        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }
            var transfer = Program.FindPlugins<ILisDataTransfer>().FirstOrDefault(t => t.GetRegisterInfo().Id == args[0]);
            if (transfer == null)
            {
                Console.Error.WriteLine("no transfer " + args[0]);
                return 2;
            }
            transfer.SetMainAppChannel(ServiceProvider.GetService<IMainAppChannel>());
            var command = args[1];
            var rest = args.Skip(2).ToArray();

            if (command == "settings")
            {
                if (rest.Length > 0)
                {
                    transfer.WriteConfig(new Dictionary<string, string> { ["ConnectionString"] = rest[0] });
                }
                foreach (var item in transfer.ReadConfig())
                {
                    Console.WriteLine($"{item.Key}: {item.Value}");
                }
                return 0;
            }

            var connectResult = transfer.ConnectToServer(command == "connect" && rest.FirstOrDefault() == "init");
            Console.WriteLine("connect: " + connectResult);
            try
            {
                return Run(transfer, command, rest);
            }
            finally
            {
                transfer.Disconnect();
            }
        }

        private static int Run(ILisDataTransfer transfer, string command, string[] args)
        {
            switch (command)
            {
                case "connect":
                    Console.WriteLine("check: " + transfer.CheckServer());
                    return 0;
                case "init":
                    Console.WriteLine("init: " + transfer.InitServer(args.FirstOrDefault() == "force"));
                    return 0;
                case "demo":
                    if (args[0] == "add")
                    {
                        transfer.InitDemoData(args.Length > 1 && args[1] == "clear");
                    }
                    else if (args[0] == "clear")
                    {
                        transfer.ClearDemoData();
                    }
                    Console.WriteLine("demo data: " + transfer.HasDemoData());
                    return 0;
                case "count":
                    Console.WriteLine("count: " + (args.Length > 0 ? transfer.RetrieveDataCountByDataState(ParseState(args[0])) : transfer.RetrieveAllDataCount()));
                    return 0;
                case "retrieve":
                    Print(Retrieve(transfer, args));
                    return 0;
                case "wards":
                    Print("ward", transfer.RetrieveWardMapping());
                    Print("carss", transfer.RetrieveCarssWardMapping());
                    Print("cfdss", transfer.RetrieveCfdssWardMapping());
                    return 0;
                case "merge":
                    return Merge(transfer, args.Length > 0 ? int.Parse(args[0]) : 0);
                case "remove":
                    return Remove(transfer);
                case "state":
                    Console.WriteLine("written: " + transfer.WriteDataState(ParseState(args[0]), args[1], args.Skip(2).ToArray()));
                    return 0;
                default:
                    Console.Error.WriteLine(Usage);
                    return 2;
            }
        }

        private static IList<LisDataModel> Retrieve(ILisDataTransfer transfer, string[] args)
        {
            switch (args[0])
            {
                case "all":
                    return transfer.RetrieveAllData(args.Length > 1 ? int.Parse(args[1]) : 0);
                case "state":
                    return transfer.RetrieveByDataState(ParseState(args[1]), args.Length > 2 ? int.Parse(args[2]) : 0);
                default:
                    return transfer.RetrieveByPrimaryKeys(args.Skip(1).ToArray());
            }
        }

        private static MmDataState ParseState(string value) => (MmDataState)Enum.Parse(typeof(MmDataState), value, true);

        private static bool IsDeleted(LisDataModel item) => string.Equals(item.LisDataState, "DEL", StringComparison.OrdinalIgnoreCase)
            || string.Equals(item.LisDataState, "DELETE", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// 读取未处理的病例，合并到 UserData\LabData.cdb，再把合并的病例标为已处理
        /// </summary>
        private static int Merge(ILisDataTransfer transfer, int topX)
        {
            var cases = transfer.RetrieveByDataState(MmDataState.NotProcessed, topX);
            Console.WriteLine("merged: " + transfer.MergeLisDataToUserDb(cases, PrintLog, ServiceProvider.GetService<IDatabaseConnections>()));
            MarkProcessed(transfer, cases.Where(c => !IsDeleted(c)));
            return 0;
        }

        /// <summary>
        /// 从 UserData\LabData.cdb 删除标为删除（DEL）的未处理病例，再把它们标为已处理
        /// </summary>
        private static int Remove(ILisDataTransfer transfer)
        {
            var cases = transfer.RetrieveByDataState(MmDataState.NotProcessed, 0);
            Console.WriteLine("removed: " + transfer.RemoveLisDataFromUserDb(cases, PrintLog, ServiceProvider.GetService<IDatabaseConnections>()));
            MarkProcessed(transfer, cases.Where(IsDeleted));
            return 0;
        }

        private static void PrintLog(int rowIndex, int rowCount, string logType, string message)
        {
            Console.WriteLine($"[{rowIndex}/{rowCount}] {logType}: {message}");
        }

        private static void MarkProcessed(ILisDataTransfer transfer, IEnumerable<LisDataModel> cases)
        {
            // WriteDataState 一次最多写 50 个主键，分批写入
            var keys = cases.Select(c => c.Id).ToArray();
            for (int start = 0; start < keys.Length; start += 50)
            {
                Console.WriteLine("state written: " + transfer.WriteDataState(MmDataState.Processed, null, keys.Skip(start).Take(50).ToArray()));
            }
        }

        private static void Print(IList<LisDataModel> cases)
        {
            Console.WriteLine("cases: " + cases.Count);
            foreach (var item in cases)
            {
                Console.WriteLine($"{item.Id}\t{item.IdNum}\t{item.PatientId}\t{item.Name}\t{item.Sex}\t{item.Age}\t{item.SpecimenType}\t{item.Organism}\t{item.LisDataState}\t{item.CamDataState}\tresults: {item.Items?.Count ?? 0}");
                foreach (var result in item.Items ?? new List<LisDataTestResultModel>())
                {
                    Console.WriteLine($"  {result.AntibioticCode}\t{result.Method}\t{result.FieldCode}\t{result.TestValue}\t{result.TestResult}");
                }
            }
        }

        private static void Print(string name, IList<WardMappingModel> wards)
        {
            // 没有对照记录时取回的是 null
            Console.WriteLine($"{name}: {wards?.Count ?? 0}");
            foreach (var ward in wards ?? new List<WardMappingModel>())
            {
                Console.WriteLine($"  {ward.WardCode}\t{ward.WardName}\t{ward.CarssCode}\t{ward.CfdssCode}\t{ward.WardType}");
            }
        }
    }
}

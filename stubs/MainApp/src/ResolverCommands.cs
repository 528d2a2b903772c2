using Elledex.Common;
using Elledex.Convention.Services;
using Elledex.LisDataResolver;
using Elledex.LisDataResolver.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;

namespace MainApp
{
    /// <summary>
    /// resolve &lt;resolverId&gt; &lt;lisFile&gt; &lt;mapFile&gt; [encoding]：按主程序的顺序转换一个 LIS 数据文件。
    /// 映射文件每行一项：类别(ORGANISM、SPECIMEN、KB、MIC、ETEST)、LIS 名称、标准代码，以 TAB 分隔。
    /// </summary>
    public static class ResolverCommands
    {
        public static int Run(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: resolve <resolverId> <lisFile> <mapFile> [encoding]");
                return 2;
            }
            var resolver = Program.FindPlugins<ILisDataResolver>().FirstOrDefault(r => r.GetRegisterInfo().Id == new Guid(args[0]));
            if (resolver == null)
            {
                Console.Error.WriteLine("no resolver " + args[0]);
                return 2;
            }
            resolver.SetMainAppChannel(ServiceProvider.GetService<IMainAppChannel>());

            var fileName = Path.GetFullPath(args[1]);
            var encoding = args.Length > 3 ? GetEncoding(args[3]) : Encoding.Default;
            var separator = resolver.GetSeparator(fileName, encoding);
            Console.WriteLine("columns: " + string.Join(", ", resolver.ReadFileColumns(fileName, separator, encoding)));
            var rawData = resolver.ReadRawLisData(fileName, separator, encoding);

            var config = new LisDataResolverConfig
            {
                FileName = fileName,
                Encoding = encoding.WebName,
                Delimiter = separator,
                OrganismMap = new Dictionary<string, string>(),
                SpecimanMap = new Dictionary<string, string>(),
                KbDrugMap = new Dictionary<string, string>(),
                MicDrugMap = new Dictionary<string, string>(),
                EtestDrugMap = new Dictionary<string, string>(),
            };
            var maps = new Dictionary<string, IDictionary<string, string>>(StringComparer.OrdinalIgnoreCase)
            {
                ["ORGANISM"] = config.OrganismMap,
                ["SPECIMEN"] = config.SpecimanMap,
                ["KB"] = config.KbDrugMap,
                ["MIC"] = config.MicDrugMap,
                ["ETEST"] = config.EtestDrugMap,
            };
            foreach (var line in File.ReadAllLines(args[2], Encoding.UTF8).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")))
            {
                var parts = line.Split('\t');
                maps[parts[0]][parts[1]] = parts[2];
            }

            var result = resolver.ConvertRawLisDataToRawWhonetData(rawData, config);
            Console.WriteLine("WHONET:");
            Print(result.WhonetDataTable);
            Console.WriteLine("summary:");
            Print(result.SummaryDataTable);
            foreach (var map in result.DictMaps)
            {
                Console.WriteLine("unmapped " + map.Key + ":");
                Print(map.Value);
            }
            return 0;
        }

        private static Encoding GetEncoding(string name)
        {
            return int.TryParse(name, out var codePage) ? Encoding.GetEncoding(codePage) : Encoding.GetEncoding(name);
        }

        public static void Print(DataTable table)
        {
            Console.WriteLine(string.Join("\t", table.Columns.Cast<DataColumn>().Select(c => c.ColumnName)));
            foreach (DataRow row in table.Rows)
            {
                Console.WriteLine(string.Join("\t", row.ItemArray.Select(v => v?.ToString())));
            }
        }
    }
}

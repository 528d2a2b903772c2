// 替身：主程序（窗口、用户库、字典）不在本项目中。此控制台程序只做主程序加载插件的那部分：
// ServiceProvider.Init()，登记宿主服务，找出插件类，交给它们通信器，并按命令行运行一项作业。
using Elledex.Common;
using Elledex.Convention.Services;
using Elledex.InstrumentConnector;
using Elledex.LisDataResolver;
using Elledex.LisDataTransfer;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace MainApp
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            try
            {
                DataFiles.EnsureCreated();
                ServiceProvider.Init();
                var command = args.Length > 0 ? args[0] : "list";
                var rest = args.Skip(1).ToArray();
                switch (command)
                {
                    case "list":
                        return List();
                    case "resolve":
                        return ResolverCommands.Run(rest);
                    case "transfer":
                        return TransferCommands.Run(rest);
                    case "connector":
                        return ConnectorCommands.Run(rest);
                    default:
                        Console.Error.WriteLine("usage: MainApp.exe list | resolve ... | transfer ... | connector ...");
                        return 2;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("error: " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// 已加载程序集中所有可实例化、实现 T 的插件类
        /// </summary>
        public static IList<T> FindPlugins<T>()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes())
                .Where(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => (T)Activator.CreateInstance(t))
                .ToList();
        }

        private static int List()
        {
            var channel = ServiceProvider.GetService<IMainAppChannel>();
            foreach (var resolver in FindPlugins<ILisDataResolver>())
            {
                resolver.SetMainAppChannel(channel);
                var info = resolver.GetRegisterInfo();
                Console.WriteLine($"LisDataResolver\t{info.Id}\t{info.Name}\t{info.Version}");
            }
            foreach (var transfer in FindPlugins<ILisDataTransfer>())
            {
                transfer.SetMainAppChannel(channel);
                var info = transfer.GetRegisterInfo();
                Console.WriteLine($"LisDataTransfer\t{info.Id}\t{info.DisplayName}\t{info.Version}");
            }
            foreach (var connector in FindPlugins<IInstrumentConnector>())
            {
                var info = connector.GetRegisterInfo();
                Console.WriteLine($"InstrumentConnector\t{info.Id}\t{info.Name}\t{info.Version}");
            }
            return 0;
        }
    }
}

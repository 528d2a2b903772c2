/*
 * Holds a single static Autofac container for the whole process. Init gathers the entry assembly,
 * a fixed set of framework and business assemblies from the executable's folder, and every
 * loadable file in the plugin folder. It then registers each Autofac module found in them and
 * builds the container. All three lookup methods throw until Init has run. GetService fails for an
 * unregistered type, while the named and keyed lookups return the type's default instead.
 */
using Autofac;
using Elledex.Utils;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Elledex.Common
{
    public static class ServiceProvider
    {
        private static IContainer container;

        /// <summary>
        /// Calling Init again scans anew and replaces the container reference. Services already
        /// resolved and cached elsewhere are left untouched.
        /// </summary>
        public static void Init()
        {
            var builder = new ContainerBuilder();

            var assemblies = GetAssemblyList().ToArray();

            // Only Autofac modules in these assemblies are registered, so types that no module
            // registers cannot be resolved.
            builder.RegisterAssemblyModules(assemblies);
            container = builder.Build();
        }

        private static IList<Assembly> GetAssemblyList()
        {
            //项目生成目录
            var list = new List<Assembly>();
            // LoadFrom paths are combined with the application base directory, so the core
            // assemblies are resolved against the executable folder.
            list.Add(Assembly.GetEntryAssembly());
            var baseDir = AppDomain.CurrentDomain.BaseDirectory;

            //框架基础组件
            list.Add(Assembly.LoadFrom(Path.Combine(baseDir, "Elledex.Utils.dll")));
            // Each fixed assembly must exist in the base directory. If one is missing, LoadFrom
            // throws and Init fails.
            list.Add(Assembly.LoadFrom(Path.Combine(baseDir, "Elledex.Common.dll")));
            list.Add(Assembly.LoadFrom(Path.Combine(baseDir, "Elledex.Convention.dll")));
            list.Add(Assembly.LoadFrom(Path.Combine(baseDir, "Elledex.Sqlite.dll")));

            //核心业务组件
            list.Add(Assembly.LoadFrom(Path.Combine(baseDir, "Elledex.LisDataResolver.dll")));
            list.Add(Assembly.LoadFrom(Path.Combine(baseDir, "MM.LisDataTransfer.Database.dll")));
            list.Add(Assembly.LoadFrom(Path.Combine(baseDir, "MM.LisDataTransfer.dll")));
            list.Add(Assembly.LoadFrom(Path.Combine(baseDir, "MM.Plugins.Core.dll")));
            list.Add(Assembly.LoadFrom(Path.Combine(baseDir, "Elledex.ReportTemplate.Define.dll")));
            list.Add(Assembly.LoadFrom(Path.Combine(baseDir, "MM.InstrumentConnector.dll")));

            //扩展插件
            if (Directory.Exists(AppHelper.PluginsDir))
            {
                // Every file in the plugin folder is tried, not only DLLs; a non-assembly file
                // is skipped.
                foreach (var file in Directory.EnumerateFiles(AppHelper.PluginsDir))
                {
                    try
                    {
                        // Only BadImageFormatException is caught, so other load errors still abort
                        // Init.
                        list.Add(Assembly.LoadFile(file));
                    }
                    catch (BadImageFormatException)
                    {
                    }
                }
            }

            return list;
        }

        public static T GetService<T>()
        {
            if (container == null)
            {
                throw new Exception("需要先初始化 container 实例！");
            }

            return container.Resolve<T>();
        }

        public static T GetServiceByName<T>(string serviceName)
        {
            if (container == null)
            {
                throw new Exception("需要先初始化 container 实例！");
            }

            // A name that is not registered for T yields null for reference types and zero for
            // value types, which callers cannot tell apart from a real default.
            if (container.TryResolveNamed(serviceName, typeof(T), out var obj))
            {
                return (T)obj;
            }

            return default(T);
        }

        public static T GetServiceByKey<T>(object serviceKey)
        {
            if (container == null)
            {
                throw new Exception("需要先初始化 container 实例！");
            }

            // This follows the same fallback as the named lookup, but matches on an arbitrary key
            // object instead of a string name.
            if (container.TryResolveKeyed(serviceKey, typeof(T), out var obj))
            {
                return (T)obj;
            }

            return default(T);
        }
    }
}

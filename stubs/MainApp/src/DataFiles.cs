using Elledex.Sqlite;
using Elledex.Utils;
using System.IO;
using System.Windows.Forms;

namespace MainApp
{
    /// <summary>
    /// Sys\Standard.cdb、UserData\LabData.cdb 与插件的字典库（*.dict.cdb）不存在时由同名 .sql 文本生成
    /// </summary>
    public static class DataFiles
    {
        public static string StandardFileName => Path.Combine(Application.StartupPath, "Sys", "Standard.cdb");

        public static string LabDataFileName => Path.Combine(Application.StartupPath, "UserData", "LabData.cdb");

        public static void EnsureCreated()
        {
            Create(StandardFileName);
            Create(LabDataFileName);
            if (Directory.Exists(AppHelper.PluginsDir))
            {
                foreach (var sqlFile in Directory.EnumerateFiles(AppHelper.PluginsDir, "*.dict.sql", SearchOption.AllDirectories))
                {
                    Create(Path.ChangeExtension(sqlFile, ".cdb"));
                }
            }
        }

        private static void Create(string fileName)
        {
            if (File.Exists(fileName))
            {
                return;
            }
            var sqlText = File.ReadAllText(Path.ChangeExtension(fileName, ".sql"));
            SqliteHelper.CreateDatabase(fileName);
            using (var connection = SqliteHelper.Open(fileName))
            {
                SqliteHelper.ExecuteSql(sqlText, connection);
            }
        }
    }
}

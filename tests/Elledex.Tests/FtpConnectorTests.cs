/*
 * Runs the instrument connectors through the launcher's "connector <code> start" command against a
 * local FTP folder and checks the printed output, the LabData tables and the connector's archive
 * folders. PutOnFtp must come before Start: it deletes the LabData file, the connector's RawData
 * folder and every file already in the FTP folder, then writes the single file under test. Start
 * then makes the connector fetch and process that file. The settings and EpiCenter tests call the
 * launcher directly and need no file.
 */
using System;
using System.IO;
using Xunit;

namespace Elledex.Tests
{
    /// <summary>
    /// Myla 与 VITEK2 的 FTP 连接器（本机 FTP 服务器，目录 /tmp/elledex-ftp/用户名）与 BD EpiCenter，经启动程序运行。
    /// </summary>
    public class FtpConnectorTests
    {
        /// <summary>
        /// Connector codes passed to the launcher; PutOnFtp also uses them to choose the FTP
        /// subfolder.
        /// </summary>
        private const string Myla = "BioMerieux.MylaFTP";
        private const string Vitek2 = "BioMerieux.Vitek2FTP";

        private static string RawDataDir(string code) => Path.Combine(AppRunner.AppDir, "Plugins", "InstrumentConnector", code, "RawData");

        /// <summary>
        /// Archive folder for a given kind ("Ftp" or "Com"), ending in today's date as yyyy-MM-dd.
        /// </summary>
        private static string CompletedDir(string code, string kind) => Path.Combine(RawDataDir(code), "Completed", kind, DateTime.Today.ToString("yyyy-MM-dd"));

        /// <summary>
        /// 清空 LabData、连接器的本地数据目录与 FTP 目录，再把文件放到 FTP 上
        /// </summary>
        private static void PutOnFtp(string code, string fileName, string text)
        {
            File.Delete(AppRunner.LabDataFile);
            if (Directory.Exists(RawDataDir(code)))
            {
                Directory.Delete(RawDataDir(code), true);
            }
            // Any code other than Myla maps to the vitek2 folder.
            var ftpDir = Path.Combine("/tmp/elledex-ftp", code == Myla ? "myla" : "vitek2");
            // Only top-level files are removed, so nothing left by an earlier test is fetched
            // alongside the new file.
            foreach (var file in Directory.GetFiles(ftpDir))
            {
                File.Delete(file);
            }
            File.WriteAllText(Path.Combine(ftpDir, fileName), text);
        }

        /// <summary>
        /// Fixture files are read from the Data folder next to the test assembly.
        /// </summary>
        private static string DataFile(string name) => File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", name));

        /// <summary>
        /// Fails the test unless the launcher exits with 0 and prints "result: 0"; the output is
        /// used as the failure message.
        /// </summary>
        private static string Start(string code)
        {
            var (exitCode, output) = AppRunner.Run("connector", code, "start");
            Assert.True(exitCode == 0, output);
            Assert.Contains("result: 0", output);
            return output;
        }

        /// <summary>
        /// rows is the expected tab-separated dump after "T_DATA: 1". ageAndUnit joins age and unit
        /// with '|', with null shown as empty, so "|" means neither was stored.
        /// </summary>
        [Theory]
        [InlineData(Myla, "myla1.xml", "  S200-1\tP200\tS200\tur\teco\tMYLA\n    AMK_NM\t<=2\tS\n    CIP_NM\t0.5\tI", "9|w")]
        [InlineData(Vitek2, "vitek1.xml", "  S400-2\tP400\tS400\tbl\tkpn\tVITEK2\n    AMK_NM\t<=2\tS\n    MEM_NM\t>=16\tR", "|")]
        public void AnXmlResultFileIsWrittenAndArchived(string code, string fileName, string rows, string ageAndUnit)
        {
            // 出生 60 天的患者：9 周
            PutOnFtp(code, fileName, DataFile(fileName).Replace("19800101", DateTime.Today.AddDays(-60).ToString("yyyyMMdd")));

            // The fixture's birth date is set to today minus 60 days before the upload.
            var output = Start(code);

            Assert.Contains($"成功插入，类型：FTP，文件名：{fileName}。", output);
            Assert.Contains("T_DATA: 1\n" + rows, output);
            Assert.Equal(1L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_INSTRUMENT_DATAFILE"));
            Assert.Equal(ageAndUnit, AppRunner.LabDataScalar("SELECT IFNULL(PATIENT_AGE, '') || '|' || IFNULL(PATIENT_AGE_UNIT, '') FROM T_DATA"));
            Assert.True(File.Exists(Path.Combine(CompletedDir(code, "Ftp"), fileName)));
            // Directory.GetFiles throws if the folder is missing, so this also requires that Temp
            // exists.
            Assert.Empty(Directory.GetFiles(Path.Combine(RawDataDir(code), "Temp")));
        }

        /// <summary>
        /// The file is uploaded once and processed twice. The second run must merge into the
        /// existing record, leaving one T_DATA row, two detail rows and one linked data file.
        /// </summary>
        [Theory]
        [InlineData(Myla, "myla1.xml")]
        [InlineData(Vitek2, "vitek1.xml")]
        public void ASecondRunOfTheSameFileMerges(string code, string fileName)
        {
            PutOnFtp(code, fileName, DataFile(fileName));
            Start(code);

            var output = Start(code);

            Assert.Contains($"成功合并，类型：FTP，文件名：{fileName}。", output);
            Assert.Equal(1L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA"));
            Assert.Equal(2L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA_DETAILS"));
            Assert.Equal(1L, AppRunner.LabDataScalar("SELECT COUNT(*) FROM T_DATA AS D INNER JOIN T_INSTRUMENT_DATAFILE AS F ON D.FILE_ID = F.ID"));
        }

        [Theory]
        [InlineData("")]
        [InlineData("\n")]
        public void AnRs232FileIsArchivedUnderComWithoutRows(string ending)
        {
            // The same RS232 line is tested with and without a trailing newline. It is filed under
            // Com and reported as duplicate data, so no row is stored.
            PutOnFtp(Myla, "com1.txt", "mtrsl|iiMYLA|isSN1|piP300|pnTest|siS300|s0S300|ciS300|zz|" + ending);

            var output = Start(Myla);

            Assert.Contains("类型：COM，文件名：com1.txt 处理完，属于重复数据不存入数据库！", output);
            Assert.Contains("T_DATA: 0", output);
            Assert.True(File.Exists(Path.Combine(CompletedDir(Myla, "Com"), "com1.txt")));
        }

        [Fact]
        public void AVitek2FileWithOnlyAnIdTestIsSkipped()
        {
            // Changing the test identifier from AST to ID leaves the file with no susceptibility
            // results, so it is ignored.
            PutOnFtp(Vitek2, "id.xml", DataFile("vitek1.xml").Replace("<testIdentifier>AST</testIdentifier>", "<testIdentifier>ID</testIdentifier>"));

            var output = Start(Vitek2);

            Assert.Contains("无药敏结果，忽略！类型：FTP，文件名：id.xml。", output);
            Assert.Contains("T_DATA: 0", output);
        }

        [Theory]
        [InlineData(Myla, "FtpServer.RootDir", "/")]
        [InlineData(Vitek2, "FtpServer.RootDir", "/")]
        [InlineData("BD.EpiCenter", "DbServer.DatabaseName", "EpiCenter")]
        public void SettingsAreReadAndWritten(string code, string key, string original)
        {
            // The finally block writes the original value back so that later tests see the default
            // setting.
            try
            {
                Assert.Contains($"{key}: other", AppRunner.Run("connector", code, "settings", key + "=other").output);
                Assert.Contains($"{key}: other", AppRunner.Run("connector", code, "settings").output);
            }
            finally
            {
                AppRunner.Run("connector", code, "settings", key + "=" + original);
            }
        }

        [Fact]
        public void EpiCenterEndsAtTheConnectionWithoutSqlServer()
        {
            var (exitCode, output) = AppRunner.Run("connector", "BD.EpiCenter", "start");

            Assert.True(exitCode == 0, output);
            Assert.Contains("result: 1 无法连接 EpiCenter 主机: 127.0.0.1:1433", output);
        }
    }
}

/*
 * Runs each LIS file resolver with AppRunner "resolve" on a generated export and a shared map
 * file, and checks the converted text. Resolve writes both files into one fixed temporary folder
 * on every call, so each test overwrites the previous test's files. Most tests build their input
 * from the same patient fragments and check the result with AssertConverted. In that result, rows
 * for the same isolate merge, specimen and organism names map to codes, drug results land in
 * per-method columns, and unmapped names are counted. The other tests cover header variants and
 * the errors for missing or unknown columns.
 */
using System.IO;
using System.Text;
using Xunit;

namespace Elledex.Tests
{
    public class ResolverTests
    {
        private const string Zalredex = "91c8105b-5d6e-4adc-ac64-acd36aaac9fa";
        private const string Default = "00000000-f8a0-45af-976d-7d52e21ec847";
        private const string MultipleResultField = "00000002-74fa-4730-8425-3450b0fc1df1";
        private const string SingleResultField = "00000001-3818-47a1-bb11-e4dbb38fa064";
        private const string Zalleren = "8484d2f1-7286-46d0-9842-a59ade635f6d";

        /// <summary>
        /// Each line is category, LIS name, standard code. 金葡 and 美罗培南 have no entry and so stay
        /// unmapped.
        /// </summary>
        private const string Maps = "ORGANISM\t大肠埃希菌\teco\nSPECIMEN\t尿\tur\nSPECIMEN\t血\tbl\nMIC\t阿米卡星\tAMK_NM\nKB\t环丙沙星\tCIP_ND5\n";

        /// <summary>
        /// Ends with a separator, so the drug columns follow directly. Patient2 uses a month age
        /// (3m).
        /// </summary>
        private const string Patients = "P1\tZhang\tm\t35\tICU\tS1\t2024-01-02\t尿\t大肠埃希菌\t";
        private const string Patient2 = "P2\tLi\tf\t3m\tPED\tS2\t2024-01-03\t血\t金葡\t";
        /// <summary>
        /// Ends at the organism column, describing an isolate with no drug result.
        /// </summary>
        private const string LineWithoutADrug = "P3\tWang\tm\t50\tICU\tS3\t2024-01-04\t尿\t大肠埃希菌\n";
        /// <summary>
        /// Converted column order: patient ID, name, specimen number, date, specimen code, organism
        /// code, sex, age, ward.
        /// </summary>
        private const string ConvertedWithoutADrug = "P3\tWang\tS3\t2024-01-04\tur\teco\tm\t50\tICU\t";
        private const string Header = "PATIENT_ID\tFULL_NAME\tSEX\tAGE\tWARD\tSPEC_NUM\tSPEC_DATE\tSPEC_TYPE\tORGANISM\t";

        /// <summary>
        /// Line breaks become CRLF in the written file. Without an encoding the file is UTF-8
        /// without a BOM and no code page argument is passed. With one, its code page number is
        /// added to the command.
        /// </summary>
        private static (int exitCode, string output) Resolve(string resolverId, string lisText, Encoding encoding = null)
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "resolver-tests")).FullName;
            var lisFile = Path.Combine(dir, "lis.txt");
            var mapFile = Path.Combine(dir, "maps.txt");
            File.WriteAllText(lisFile, lisText.Replace("\n", "\r\n"), encoding ?? new UTF8Encoding(false));
            File.WriteAllText(mapFile, Maps, new UTF8Encoding(false));
            return encoding == null ? AppRunner.Run("resolve", resolverId, lisFile, mapFile) : AppRunner.Run("resolve", resolverId, lisFile, mapFile, encoding.CodePage.ToString());
        }

        private static void AssertConverted(string output)
        {
            // 同一菌株的两行合为一行；药敏结果在映射的列中；未映射的名称进入 DictMaps 与汇总
            Assert.Contains("P1\tZhang\tS1\t2024-01-02\tur\teco\tm\t35\tICU\t2\t25\t\n", output);
            Assert.Contains("P2\tLi\tS2\t2024-01-03\tbl\t金葡\tf\t3m\tPED\t\t\t0.5", output);
            // One unmapped drug (美罗培南) and one unmapped organism (金葡) are counted.
            Assert.Contains("Drug\t抗生素字典\t1", output);
            Assert.Contains("Organism\t细菌字典\t1", output);
            Assert.Contains("unmapped 细菌字典:\nLis\tStandard\n金葡\t\n", output);
            // 文件末尾的空行不成为一个空的菌株
            Assert.DoesNotContain("\n\t\t", output);
        }

        [Fact]
        public void DefaultResolverConvertsAFileWithMethodColumn()
        {
            // The METHOD column decides the result column, and the lowercase "kb" is accepted too.
            var (exitCode, output) = Resolve(Default, Header + "DRUG_NAME\tMETHOD\tMIC\tKB\tETEST\n"
                + Patients + "阿米卡星\tMIC\t2\t\t\n" + Patients + "环丙沙星\tkb\t\t25\t\n" + LineWithoutADrug + Patient2 + "美罗培南\tETEST\t\t\t0.5\n\n");

            Assert.True(exitCode == 0, output);
            AssertConverted(output);
            Assert.Contains(ConvertedWithoutADrug, output);
            // The unmapped ETEST drug appears with the _NE suffix.
            Assert.Contains("美罗培南_NE", output);
        }

        [Fact]
        public void MultipleResultFieldResolverConvertsAFile()
        {
            // The K-B and E-TEST spellings must be read as KB and ETEST.
            var (exitCode, output) = Resolve(MultipleResultField, Header + "DRUG_NAME\tMETHOD\tMIC\tKB\tETEST\n"
                + Patients + "阿米卡星\tMIC\t2\t\t\n" + Patients + "环丙沙星\tK-B\t\t25\t\n" + Patient2 + "美罗培南\tE-TEST\t\t\t0.5\n\n");

            Assert.True(exitCode == 0, output);
            AssertConverted(output);
        }

        [Fact]
        public void MultipleResultFieldResolverWithoutMethodAndEtestColumns()
        {
            // With no METHOD column, the method comes from whichever column holds a value. The
            // gentamicin row has neither, and P1's row must still show only 2 and 25.
            var (exitCode, output) = Resolve(MultipleResultField, Header + "DRUG_NAME\tMIC\tKB\n"
                + Patients + "阿米卡星\t2\t\n" + Patients + "环丙沙星\t\t25\n" + Patients + "庆大霉素\t\t\n" + LineWithoutADrug);

            Assert.True(exitCode == 0, output);
            Assert.Contains("P1\tZhang\tS1\t2024-01-02\tur\teco\tm\t35\tICU\t2\t25", output);
            Assert.Contains(ConvertedWithoutADrug, output);
        }

        [Fact]
        public void MultipleResultFieldResolverRejectsAnUnknownMethod()
        {
            // An unknown method stops the conversion with exit code 1.
            var (exitCode, output) = Resolve(MultipleResultField, Header + "DRUG_NAME\tMETHOD\tMIC\tKB\n" + Patients + "阿米卡星\tXYZ\t2\t\n");

            Assert.Equal(1, exitCode);
            Assert.Contains("无法读取药敏方法“XYZ”的药敏结果！", output);
        }

        [Fact]
        public void SingleResultFieldResolverConvertsAFile()
        {
            var (exitCode, output) = Resolve(SingleResultField, Header + "DRUG_NAME\tMETHOD\tRESULT\n"
                + Patients + "阿米卡星\tMIC\t2\n" + Patients + "环丙沙星\tKB\t25\n" + Patient2 + "美罗培南\tETEST\t0.5\n\n");

            Assert.True(exitCode == 0, output);
            AssertConverted(output);
        }

        [Theory]
        [InlineData(Default, "METHOD\tMIC\tKB\tETEST", "MIC\t2\t\t", "kb\t\t25\t")]
        [InlineData(MultipleResultField, "METHOD\tMIC\tKB\tETEST", "MIC\t2\t\t", "kb\t\t25\t")]
        [InlineData(SingleResultField, "METHOD\tRESULT", "MIC\t2", "KB\t25")]
        public void TheAgeUnitFollowsTheAgeAndATrailingSeparatorIsRead(string resolverId, string resultColumns, string amikacin, string ciprofloxacin)
        {
            // Both the header and the data rows end with a separator after AGE_UNIT. The unit is
            // appended to the age, giving 35岁.
            var (exitCode, output) = Resolve(resolverId, Header + "DRUG_NAME\t" + resultColumns + "\tAGE_UNIT\t\n"
                + Patients + "阿米卡星\t" + amikacin + "\t岁\t\n" + Patients + "环丙沙星\t" + ciprofloxacin + "\t岁\t\n");

            Assert.True(exitCode == 0, output);
            Assert.Contains("P1\tZhang\tS1\t2024-01-02\tur\teco\tm\t35岁\tICU\t2\t25", output);
        }

        [Fact]
        public void SingleResultFieldResolverNeedsTheMethodColumn()
        {
            // The RESULT column alone cannot tell which method a value belongs to.
            var (exitCode, output) = Resolve(SingleResultField, Header + "DRUG_NAME\tRESULT\n" + Patients + "阿米卡星\t2\n");

            Assert.Equal(1, exitCode);
            Assert.Contains("缺少关键字段“药敏方法”，无法转换！", output);
        }

        [Theory]
        [InlineData("")]
        [InlineData("P1\tZhang\tm\t35\tICU\tS1\t2024-01-02\t尿\t大肠埃希菌\n")]
        public void ZallerenResolverConvertsAFile(string lineWithoutADrug)
        {
            // Zalleren uses its own column names, with the MIC, ETEST and KB values in VALUE_MIC,
            // VALUE_ETEST and VALUE. The data is placed so that 0.5 lands in the ETEST column. The
            // empty case checks conversion with and without an isolate that has no drug.
            var (exitCode, output) = Resolve(Zalleren, "PATIENTID\tPATIENTNAME\tPATIENTSEX\tPATIENTAGE\tTODEPARTMENT\tSAMPLEID\tPYRQ\tSAMPLESOURCE\tORGNAME\tANTINAME\tVALUE_MIC\tVALUE_ETEST\tVALUE\n"
                + Patients + "阿米卡星\t2\t\t\n" + Patients + "环丙沙星\t\t\t25\n" + lineWithoutADrug + Patient2 + "美罗培南\t\t0.5\t\n\n");

            Assert.True(exitCode == 0, output);
            AssertConverted(output);
        }

        /// <summary>
        /// Pipe-separated, with Chinese column names and the method before the drug name, unlike
        /// the tab-separated headers.
        /// </summary>
        private const string ZalredexHeader = "病员号|全称|性别|年龄|申请科室|标本序号|标本日期|标本种类|细菌名称|药敏方法|抗生素名称|药敏结果(MIC)|药敏结果(K-B)|药敏结果(ETEST)\n";

        [Fact]
        public void ZalredexResolverConvertsAGbkFile()
        {
            // Code page 936 is GBK. Replacing the name with Chinese text checks that the resolver
            // decodes non-ASCII text with that code page. The name is swapped back so the shared
            // checks apply unchanged.
            var (exitCode, output) = Resolve(Zalredex, (ZalredexHeader + Patients + "MIC\t阿米卡星\t2\t\t\n" + Patients + "K-B\t环丙沙星\t\t25\t\n"
                + Patient2 + "ETEST\t美罗培南\t\t\t0.5\n\n").Replace('\t', '|').Replace("Zhang", "张三"), Encoding.GetEncoding(936));

            Assert.True(exitCode == 0, output);
            AssertConverted(output.Replace("张三", "Zhang"));
        }

        [Theory]
        [InlineData("性别", "缺少“性别”字段！")]
        [InlineData("申请科室", "缺少“申请科室”字段！")]
        public void ZalredexResolverNeedsItsRequiredColumns(string column, string message)
        {
            // Renaming a required column to 备注 must fail the conversion with a message naming that
            // column.
            var (exitCode, output) = Resolve(Zalredex, ZalredexHeader.Replace(column, "备注") + (Patients + "MIC\t阿米卡星\t2\t\t\n").Replace('\t', '|'));

            Assert.Equal(1, exitCode);
            Assert.Contains(message, output);
        }
    }
}

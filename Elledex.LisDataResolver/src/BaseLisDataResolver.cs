/*
 * Defines the abstract base for LIS resolvers, implementing ILisDataResolver. Separator detection,
 * column parsing, reading and conversion are all left abstract for each concrete resolver to
 * supply. The base only adds three shared pieces of behaviour. SetMainAppChannel stores the
 * channel in a protected field that subclasses read. GenerateRawWhonetDataTable returns an empty
 * table shaped for Whonet output. GetFileEncodeType picks a text encoding by sniffing a file's
 * first two bytes, without reading further.
 */
using Elledex.Convention.Services;
using Elledex.LisDataResolver.Models;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

namespace Elledex.LisDataResolver
{
    /// <summary>
    /// LIS数据解析器基类
    /// </summary>
    public abstract class BaseLisDataResolver : ILisDataResolver
    {
        /// <summary>
        /// 主应用通信器
        /// </summary>
        protected IMainAppChannel _mainAppChannel;

        /// <summary>
        /// 获得解析器信息
        /// </summary>
        public abstract LisDataResolverInfo GetRegisterInfo();

        /// <summary>
        /// 基于LIS数据文件，返回识别出的分隔符
        /// </summary>
        /// <param name="fullFileName">LIS数据文件全名</param>
        /// <param name="encoding">文件编码格式</param>
        public abstract string GetSeparator(string fullFileName, Encoding encoding);

        /// <summary>
        /// 基于LIS数据文件 和 指定的分隔符 分析出数据列名称列表
        /// </summary>
        /// <param name="fullFileName">LIS数据文件全名</param>
        /// <param name="separator">列分隔符</param>
        /// <param name="encoding">文件编码格式</param>
        public abstract IList<string> ReadFileColumns(string fullFileName, string separator, Encoding encoding);

        /// <summary>
        /// 基于LIS数据第一行 和 给定分隔符 分析出数据列名称列表
        /// </summary>
        /// <param name="firstLine">数据文件第一行</param>
        /// <param name="separator">列分隔符</param>
        /// <param name="encoding">文件编码格式</param>
        public abstract IList<string> ReadFileColumnByFirstLine(string firstLine, string separator, Encoding encoding);

        /// <summary>
        /// 基于LIS数据列 和 给定的键值对 解码数据列
        /// </summary>
        public abstract IList<string> DecodeLisDataColumn(IList<string> lisDataColumnNames, IDictionary<string, string> columnMap);

        /// <summary>
        /// 获得关键字段名称列表
        /// </summary>
        public abstract IList<FieldMapItem> GetKeyFieldMapList();

        /// <summary>
        /// 获得标准数据字段名称及注释列表
        /// </summary>
        public abstract IList<StandardField> GetStantardFieldList();

        /// <summary>
        /// 获得当前LIS数据字段名称列表及注释
        /// </summary>
        public abstract IList<LisField> GetLisFieldList();

        /// <summary>
        /// 读取LIS数据
        /// </summary>
        /// <param name="fullFileName">LIS数据文件全名</param>
        /// <param name="separator">列分隔符</param>
        /// <param name="encoding">文件编码格式</param>
        public abstract DataTable ReadRawLisData(string fullFileName, string separator, Encoding encoding);

        /// <summary>
        /// 转换 LIS数据表 为 Whonet数据表
        /// </summary>
        public abstract LisDataConvertResult ConvertRawLisDataToRawWhonetData(DataTable rawLisData, LisDataResolverConfig config);

        /// <summary>
        /// 转换 LIS数据表 为 Cam数据
        /// </summary>
        public abstract LisDataConvertResult ConvertRawLisDataToCamData(DataTable rawLisData, LisDataResolverConfig config);

        /// <summary>
        /// 设置主应用通信器
        /// </summary>
        public virtual void SetMainAppChannel(IMainAppChannel mainAppChannel)
        {
            // The reference is stored as given, with no null check. Until this runs,
            // _mainAppChannel is null, so subclasses should not use it from their constructors.
            _mainAppChannel = mainAppChannel;
        }

        /// <summary>
        /// 构建Whonet数据表
        /// </summary>
        protected virtual DataTable GenerateRawWhonetDataTable(DataTable rawLisData)
        {
            // Creates an empty table with nine string-typed columns. Dates and ages are therefore
            // held as text. Callers fill the rows, and overrides may add further columns to the
            // returned table.
            var dataTable = new DataTable()
            {
                Columns = 
                {
                    new DataColumn("PATIENT_ID",typeof(string)),
                    new DataColumn("FULL_NAME",typeof(string)),
                    new DataColumn("SPEC_NUM",typeof(string)),
                    new DataColumn("SPEC_DATE",typeof(string)),
                    new DataColumn("SPEC_TYPE",typeof(string)),
                    new DataColumn("ORGANISM",typeof(string)),
                    new DataColumn("SEX",typeof(string)),
                    new DataColumn("AGE",typeof(string)),
                    new DataColumn("WARD",typeof(string))
                }
            };
            return dataTable;
        }

        /// <summary>
        /// 检测指定文件数据的编码格式
        /// </summary>
        protected virtual Encoding GetFileEncodeType(string fullFileName)
        {
            // FileMode.Open throws FileNotFoundException for a missing file rather than falling
            // back to a default encoding. Both using blocks dispose their streams on every return
            // path.
            using (var FileStream = new FileStream(fullFileName, FileMode.Open, FileAccess.Read))
            {
                using (var Reader = new BinaryReader(FileStream))
                {
                    // ReadBytes returns fewer bytes at end of file, so an empty or one-byte file
                    // yields Encoding.Default.
                    byte[] ss = Reader.ReadBytes(2);
                    if (ss.Length < 2) return Encoding.Default;
                    // Every byte-order mark tested below starts with 0xEF or higher. A plain text
                    // start such as 0x41 ('A') therefore goes straight to Encoding.Default.
                    if (ss[0] < 0xEF) return Encoding.Default;
                    // The UTF-8 mark is EF BB BF, but only the first two bytes are compared. So EF
                    // BB followed by any byte is treated as UTF-8.
                    if (ss[0] == 0xEF && ss[1] == 0xBB) return Encoding.UTF8;
                    // FE FF is the big-endian UTF-16 mark.
                    if (ss[0] == 0xFE && ss[1] == 0xFF) return Encoding.BigEndianUnicode;
                    // FF FE is the little-endian UTF-16 mark, which Encoding.Unicode represents. A
                    // UTF-32 little-endian mark (FF FE 00 00) also matches here.
                    if (ss[0] == 0xFF && ss[1] == 0xFE) return Encoding.Unicode;
                }
            }
            // This is reached when the first byte is 0xEF or higher but no mark pair matches, for
            // example EF 41 or F0 9F. Encoding.Default is the system ANSI code page on .NET
            // Framework and UTF-8 on .NET Core.
            return Encoding.Default;
        }
    }
}

using Elledex.Convention.Services;
using Elledex.LisDataResolver.Models;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace Elledex.LisDataResolver
{
    /// <summary>
    /// LIS数据转换解析器接口(设计为不同厂家、不同院内的LIS数仓分析转换器的标准规范)
    /// </summary>
    public interface ILisDataResolver
    {
        /// <summary>
        /// 获得解析器信息
        /// </summary>
        LisDataResolverInfo GetRegisterInfo();

        /// <summary>
        /// 设置主应用通信器
        /// </summary>
        void SetMainAppChannel(IMainAppChannel mainAppChannel);

        /// <summary>
        /// 基于LIS数据文件，返回识别出的分隔符
        /// </summary>
        /// <param name="fullFileName">LIS数据文件全名</param>
        /// <param name="encoding">文件编码格式</param>
        string GetSeparator(string fullFileName, Encoding encoding);

        /// <summary>
        /// 获得关键字段名称列表
        /// </summary>
        IList<FieldMapItem> GetKeyFieldMapList();

        /// <summary>
        /// 获得标准数据字段名称及注释列表
        /// </summary>
        IList<StandardField> GetStantardFieldList();

        /// <summary>
        /// 获得当前LIS数据字段名称列表及注释
        /// </summary>
        IList<LisField> GetLisFieldList();

        /// <summary>
        /// 基于LIS数据文件 和 指定的分隔符 分析出数据列名称列表
        /// </summary>
        /// <param name="fullFileName">LIS数据文件全名</param>
        /// <param name="separator">列分隔符</param>
        /// <param name="encoding">文件编码格式</param>
        IList<string> ReadFileColumns(string fullFileName, string separator, Encoding encoding);

        /// <summary>
        /// 读取LIS数据文件中的原始数据
        /// </summary>
        /// <param name="lisDataFullFileName">LIS数据文件全名</param>
        /// <param name="separator">列分隔符</param>
        /// <param name="encoding">文件编码格式</param>
        DataTable ReadRawLisData(string lisDataFullFileName, string separator, Encoding encoding);

        /// <summary>
        /// 转换 LIS 数据为 Whonet 数据
        /// </summary>
        LisDataConvertResult ConvertRawLisDataToRawWhonetData(DataTable rawLisData, LisDataResolverConfig config);

        /// <summary>
        /// 转换 LIS 数据为 Cam 数据
        /// </summary>
        LisDataConvertResult ConvertRawLisDataToCamData(DataTable rawLisData, LisDataResolverConfig config);
    }
}

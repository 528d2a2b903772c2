using System.Collections.Generic;
using System.Data;

namespace Elledex.LisDataResolver
{
    /// <summary>
    /// LIS数据解析器字典数据提供者
    /// </summary>
    public interface ILisDataResolverDictProvider
    {
        /// <summary>
        /// 获得性别字典
        /// </summary>
        IDictionary<string, string> GetSexDictionary();

        /// <summary>
        /// 获得关键字段字典
        /// </summary>
        IDictionary<string, string> GetKeyFieldDictionary();

        /// <summary>
        /// 获得特殊药品字典
        /// </summary>
        IDictionary<string, string> GetSpecialDrugDictionary();

        /// <summary>
        /// 获得K-B药品字典
        /// </summary>
        IDictionary<string, string> GetKbDrugDictionary();

        /// <summary>
        /// 获得MIC药品字典
        /// </summary>
        IDictionary<string, string> GetMicDrugDictionary();

        /// <summary>
        /// 获得E-test药品字典
        /// </summary>
        IDictionary<string, string> GetEtestDrugDictionary();

        /// <summary>
        /// 获得标本类型字典
        /// </summary>
        IDictionary<string, string> GetSpecTypeDictionary();
   
        /// <summary>
        /// 获得细菌菌名字典
        /// </summary>
        IDictionary<string, string> GetOrganismDictionary();

        /// <summary>
        /// 获得Standard关键字段字典
        /// </summary>
        IDictionary<string, string> GetStandardKeyFieldDictionary();

        /// <summary>
        /// 获得Standard性别字典
        /// </summary>
        IDictionary<string, string> GetStandardSexDictionary();

        /// <summary>
        /// 获得Standard药品字典
        /// </summary>
        /// <param name="withSpecial">是否包含特殊药</param>
        IDictionary<string, string> GetStandardDrugDictionary(bool withSpecial);

        /// <summary>
        /// 获得Standard K-B试验药品字段字典
        /// </summary>
        /// <param name="withSpecial">是否包含特殊药</param>
        IDictionary<string, string> GetStandardKbDrugFieldDictionary(bool withSpecial);

        /// <summary>
        /// 获得Standard MIC试验药品字段字典
        /// </summary>
        /// <param name="withSpecial">是否包含特殊药</param>
        IDictionary<string, string> GetStandardMicDrugFieldDictionary(bool withSpecial);

        /// <summary>
        /// 获得Standard E-test试验药品字段字典
        /// </summary>
        /// <param name="withSpecial">是否包含特殊药</param>
        IDictionary<string, string> GetStandardEtestDrugFieldDictionary(bool withSpecial);

        /// <summary>
        /// 获得Standard特殊药品字段字典
        /// </summary>
        IDictionary<string, string> GetStandardSpecialDrugFieldDictionary();

        /// <summary>
        /// 获得Standard细菌菌名字典
        /// </summary>
        IDictionary<string, string> GetStandardOrganismDictionary();

        /// <summary>
        /// 获得标准标本字典
        /// </summary>
        IDictionary<string, string> GetStandardSpecimenDictionary();

        /// <summary>
        /// 转换数据字典为数据表
        /// </summary>
        DataTable ConvertDictionaryToDataTable(IDictionary<string,string> dict);
    }
}

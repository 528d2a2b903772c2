/*
 * Declares the lookups that validation reads. It returns column dictionaries chosen by a
 * ColumnType and string-keyed IDictionaryItem maps for wards, patient types, general lists,
 * specimens and value corrections. It also returns string-keyed IOrganismModel maps. The organism
 * methods share one shape: each Extract method takes a map and returns a map of the same type, and
 * ConvertOrganismItemListToDictionary rebuilds a map from key/value pairs.
 */
using System.Collections.Generic;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataProvider
{
    public interface IValidationDictProvider
    {
        /// <summary>
        /// 根据字段类型动态获取对应的自定义字典
        /// </summary>
        /// <param name="columnType">已知字段类型</param>
        /// <returns></returns>
        IList<DataColumnModel> GetColumnDictionary(ColumnType columnType);

        /// <summary>
        /// 获取病区类型字典
        /// </summary>
        /// <returns></returns>
        IDictionary<string, IDictionaryItem> GetWardTypeDictionary();

        /// <summary>
        /// 获取病人类别字典
        /// </summary>
        /// <returns></returns>
        IDictionary<string, IDictionaryItem> GetPatTypeDictionary();

        IDictionary<string, IDictionaryItem> GetWhoColumnCorrectDictionary();

        /// <summary>
        /// 获取系统通用字典
        /// </summary>
        /// <returns></returns>
        IDictionary<string, IDictionaryItem> GetGeneralDictionary(string dictName);

        /// <summary>
        /// 获取送检标本字典
        /// </summary>
        /// <returns></returns>
        IDictionary<string, IDictionaryItem> GetSpecDictionary(string keyName);

        IDictionary<string, IDictionaryItem> GetOrganismDictionary();
        IDictionary<string, IDictionaryItem> GetOrgTypeDictionary();
        IDictionary<string, IDictionaryItem> GetOrganismOrgTypeDictionary();
        /// <summary>
        /// The dictionary is chosen by column name, so each column can carry its own correction
        /// map.
        /// </summary>
        IDictionary<string, IDictionaryItem> GetValueCorrectDictionary(string columnName);

        IDictionary<string, IOrganismModel> GetAllOrganismDictionary();
        /// <summary>
        /// Each Extract method reads from the map it is given instead of reloading. A caller can
        /// pass the result of GetAllOrganismDictionary, or of an earlier Extract call, to narrow
        /// the set step by step.
        /// </summary>
        IDictionary<string, IOrganismModel> ExtractOrganismDictionaryByOrgGroup(IDictionary<string, IOrganismModel> source, string orgGroup);
        IDictionary<string, IOrganismModel> ExtractOrganismDictionaryByOrgGenus(IDictionary<string, IOrganismModel> source, string orgGenus);
        /// <summary>
        /// Takes many codes at once, where ExtractOrganismDictionaryByOrgCode takes a single code.
        /// </summary>
        IDictionary<string, IOrganismModel> ExtractOrganismDictionaryByOrgCodeArray(IDictionary<string, IOrganismModel> source, string[] orgCodeArray);
        IDictionary<string, IOrganismModel> ExtractOrganismDictionaryByOrgCode(IDictionary<string, IOrganismModel> source, string orgCode);
        IDictionary<string, IOrganismModel> ConvertOrganismItemListToDictionary(IEnumerable<KeyValuePair<string, IOrganismModel>> items);
    }
}

/*
 * User-level dictionaries: the dictionary version, the CARSS ward mapping as a table or as a
 * dictionary, and the antimicrobial groups with their details.
 */
using System.Collections.Generic;
using System.Data;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    public interface IUserDictionaryService
    {
        /// <summary>
        /// Returns the same VersionInfo type as the system dictionary service, so the two versions
        /// can be compared directly.
        /// </summary>
        VersionInfo GetVersion();

        /// <summary>
        /// 获取CARSS病区科室对应关系字典的数据表
        /// </summary>
        /// <returns></returns>
        DataTable GetCarssWardMappingDictDataTable();

        /// <summary>
        /// 将CARSS病区科室对应关系字典的数据表转换为字典。
        /// </summary>
        /// <returns></returns>
        IDictionary<string, WardMappingModel> ConvertCarssWardMappingDataTableToDictionary(DataTable dataTable);

        /// <summary>
        /// 获取抗菌药物分组
        /// </summary>
        DataTable GetAntiGroup();

        /// <summary>
        /// 获取抗菌药物分组详细信息
        /// </summary>
        DataTable GetAntiGroupDetails(string groupId);
    }
}

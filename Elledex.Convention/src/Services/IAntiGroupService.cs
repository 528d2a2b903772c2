/*
 * Reads and writes antimicrobial drug groups and their detail rows through DataTable and DataSet
 * objects. Groups are found by string id, name or organism code; detail rows are found by group id
 * or by long id.
 */
using System;
using System.Data;

namespace Elledex.Convention.Services
{
    public interface IAntiGroupService
    {
        DataTable GetAntiGroup();

        DataTable GetAntiGroupById(string groupId);

        DataTable GetAntiGroupByGroupName(string groupName);

        DataTable GetAntiGroupByGroupOrgCode(string groupOrgCode);

        DataSet SelectAntiGroup(string organismCode);

        /// <summary>
        /// 新增或修改抗菌药物分组
        /// </summary>
        /// <param name="dataMaster"></param>
        /// <param name="dataDetails"></param>
        /// <returns>第1个int为新增的项数，第2个int为修改的项数。</returns>
        Tuple<int, int> Update(DataTable dataMaster, DataTable dataDetails);

        int UpdateAntiGroup(DataTable groupData);

        DataTable GetAntiGroupDetailsByGroupId(string groupId);

        DataTable GetAntiGroupDetailsById(long id);

        int UpdateAntiGroupDetails(DataTable detailsDataTable);

        /// <summary>
        /// Takes the string group id, the same key that GetAntiGroupById and
        /// GetAntiGroupDetailsByGroupId use.
        /// </summary>
        int DeleteAntiGroup(string groupId);
    }
}

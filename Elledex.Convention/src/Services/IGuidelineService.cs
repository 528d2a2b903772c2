/*
 * Reads guideline records as DataTables: the full list, one by numeric id or by code, or the last
 * record of a category. Writes go through SaveData, deletion by id, and a disabled flag set by id.
 */
using System.Data;

namespace Elledex.Convention.Services
{
    public interface IGuidelineService
    {
        /// <summary>
        /// 读取所有指南列表
        /// </summary>
        /// <returns></returns>
        DataTable GetData();

        DataTable GetDataById(long guidelineId);

        DataTable GetDataByCode(string guidelineCode);

        /// <summary>
        /// 读取某个分类的最后一条指南记录
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        DataTable GetLastData(string category);

        void SaveData(DataTable data);

        void Delete(long guidelineId);

        /// <summary>
        /// Switches the flag both ways: true disables the guideline, false enables it again.
        /// </summary>
        void SetDisabled(long guidelineId, bool disabled);
    }
}

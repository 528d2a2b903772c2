/*
 * Gives master and detail table schemas, imports a filled master and detail pair, and saves
 * mapping tables held in one DataSet.
 */
using System.Data;

namespace Elledex.Convention.Services
{
    public interface ILisDataImportService
    {
        DataTable GetCamMasterSchema();

        DataTable GetCamDetailsSchema();

        /// <summary>
        /// 导入利斯数据
        /// </summary>
        /// <returns>1|0</returns>
        int Import(DataTable masterDataTable, DataTable detailDataTable);

        void SaveMappings(DataSet mappingDataSet);
    }
}

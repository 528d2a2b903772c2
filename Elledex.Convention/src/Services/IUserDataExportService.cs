/*
 * Reads user data for export. The range is given as a year and quarter or as begin and end dates,
 * and the germ and fungus flags select record kinds. The other members give the details of one
 * master, the antimicrobial fields, a ward dictionary and ward export settings.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Elledex.Convention.Services
{
    public interface IUserDataExportService
    {
        /// <summary>
        /// 读取用户数据，并按需过滤
        /// </summary>
        /// <param name="year">年度</param>
        /// <param name="quarter">季度</param>
        /// <returns></returns>
        DataTable GetExportData(int year, int quarter, bool germSelected, bool fungusSelected);

        DataTable GetExportData(DateTime beginDate, DateTime endDate, bool germSelected, bool fungusSelected);

        DataTable GetDetailsByMasterId(string masterId);

        DataTable GetAntiFields(int year, int quarter, bool germSelected, bool fungusSelected);

        /// <summary>
        /// Date-range twin of the year and quarter overload above.
        /// </summary>
        DataTable GetAntiFields(DateTime beginDate, DateTime endDate, bool germSelected, bool fungusSelected);

        IDictionary<string, DataRow> GetWardDict();

        /// <summary>
        /// Ward export settings are chosen by data source name and file format.
        /// </summary>
        DataTable GetExportWardConfigData(string dataSourceName, string fileFormat);
    }
}

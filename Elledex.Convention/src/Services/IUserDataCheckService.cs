/*
 * Reads user data for checking. Each query takes a date range type with begin and end dates, plus
 * two flags that select germ records, fungus records or both. Master data, detail data and the
 * antimicrobial fields seen in the range are separate queries. Single-master details and a ward
 * dictionary complete the set.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Elledex.Convention.Services
{
    public interface IUserDataCheckService
    {
        /// <summary>
        /// 读取用户数据，并按需过滤
        /// </summary>
        /// <param name="dateRangeType">送检日期范围类型</param>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        DataTable GetDataByDateRange(int dateRangeType, DateTime beginDate, DateTime endDate, bool germSelected, bool fungusSelected);

        /// <summary>
        /// 根据查询条件读取用户数据，并按需过滤
        /// </summary>
        /// <param name="dateRangeType">送检日期范围类型</param>
        /// <param name="beginDate">开始日期</param>
        /// <param name="endDate">结束日期</param>
        /// <returns></returns>
        DataTable GetDataDetailsByDateRange(int dateRangeType, DateTime beginDate, DateTime endDate, bool germSelected, bool fungusSelected);

        /// <summary>
        /// Unlike the range queries, this takes one master id and applies no date or germ and
        /// fungus filters.
        /// </summary>
        DataTable GetDetailsByMasterId(string masterId);

        /// <summary>
        /// Same filters as the queries above, but the result lists antimicrobial fields instead of
        /// records.
        /// </summary>
        DataTable GetAntiFieldsByDateRange(int dateRangeType, DateTime beginDate, DateTime endDate, bool germSelected, bool fungusSelected);

        /// <summary>
        /// Ward rows keyed by string.
        /// </summary>
        IDictionary<string, DataRow> GetWardDict();
    }
}

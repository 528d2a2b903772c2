/*
 * Prepares cleaned data for prediction, then ranks and extracts organisms from it. PreProcess
 * turns a cleaned table into a new table, which the ranking and extraction methods take as their
 * preProcessedTable input. Extraction can start from one organism code or from an array of codes.
 */
using System.Collections.Generic;
using System.Data;
using Elledex.Convention.Models;
using Elledex.Convention.Models.Statistic;

namespace Elledex.Convention.Services.Statistic
{
    public interface IPredictAnalyzeService
    {
        DataTable PreProcess(DataTable cleanedTable);
        /// <summary>
        /// limit defaults to 10 when the caller omits it.
        /// </summary>
        IList<PredictOrganismRanking> ExtractOrganismRanking(DataTable preProcessedTable, int limit = 10);
        /// <summary>
        /// Ranking counterpart of ExtractDataAfterFirstOrganism; it takes the same organism code
        /// and extractLevel.
        /// </summary>
        IList<PredictOrganismRanking> ExtractOrganismRankingAfterFirstOrganism(DataTable preProcessedTable, string organismCode, int extractLevel);

        /// <summary>
        /// 筛选出某指定菌后的数据（包含筛选出的菌数据）
        /// </summary>
        /// <param name="preProcessedTable"></param>
        /// <param name="organismCode"></param>
        /// <param name="extractLevel"></param>
        DataTable ExtractDataAfterFirstOrganism(DataTable preProcessedTable, string organismCode, int extractLevel);

        /// <summary>
        /// 筛选出某指定菌后的数据（包含筛选出的菌数据）
        /// </summary>
        /// <param name="preProcessedTable"></param>
        /// <param name="organismCodes"></param>
        /// <param name="extractLevel"></param>
        /// <returns></returns>
        DataTable ExtractDataAfterFirstOrganism(DataTable preProcessedTable, string[] organismCodes, int extractLevel);
    }
}

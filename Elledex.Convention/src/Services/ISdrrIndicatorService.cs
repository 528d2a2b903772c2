/*
 * Reads monitoring indicators for resistant organisms. Every query starts from a category code and
 * can add a year, an indicator code and item codes. Year helpers list the available years or find
 * the latest one.
 */
using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// 多重耐药菌监测指标服务接口
    /// </summary>
    public interface ISdrrIndicatorService
    {
        /// <summary>
        /// If the caller passes no argument, defaultYear is 2020.
        /// </summary>
        long GetLastYear(long defaultYear = 2020);

        /// <summary>
        /// 获取年份列表
        /// </summary>
        /// <returns></returns>
        IList<long> GetYearList();

        IList<SdrrIndicatorModel> Get(string categoryCode);

        IList<SdrrIndicatorModel> Get(string categoryCode, string[] itemCodes);

        /// <summary>
        /// Adds a year filter to the item-code overload above it.
        /// </summary>
        IList<SdrrIndicatorModel> Get(string categoryCode, long year, string[] itemCodes);

        /// <summary>
        /// This overload fixes one year and one item; the other GetByItemCode fixes an indicator
        /// and an item and spans all years.
        /// </summary>
        IList<SdrrIndicatorModel> GetByItemCode(string categoryCode, string itemCode, long year);

        IList<SdrrIndicatorModel> GetByYear(string categoryCode, string indicatorCode, long year);

        /// <summary>
        /// 获取历年相同监测目标指标。
        /// </summary>
        /// <param name="categoryCode"></param>
        /// <param name="indicatorCode"></param>
        /// <param name="itemCode"></param>
        /// <returns></returns>
        IList<SdrrIndicatorModel> GetByItemCode(string categoryCode, string indicatorCode, string itemCode);

        /// <summary>
        /// Pins all four keys and returns a single model instead of a list.
        /// </summary>
        SdrrIndicatorModel GetByYearAndItemCode(string categoryCode, string indicatorCode, long year, string itemCode);
    }
}

using Elledex.Convention.Enums;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 数据列分析扩展
    /// </summary>
    public class DataRowAnalyzeExtension
    {
        /// <summary>
        /// 数据行的HashCode
        /// </summary>
        public int RowHashCode { get; set; }

        /// <summary>
        /// 是否排除
        /// </summary>
        public bool Excluded { get; set; }

        /// <summary>
        /// 是否验证
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// 是否删除
        /// </summary>
        public bool IsDelete { get; set; }

        /// <summary>
        /// 此记录填写项目总数量
        /// </summary>
        public int FilloutCount
        {
            // Derived totals are never stored. With Basic 5, Special 2 and Disk 3, Mic 4, Etest 0,
            // FilloutCount is 5+2+7 = 14.
            get { return this.BasicFilloutCount + this.SpecialFilloutCount + this.DrResultFilloutCount; }
        }

        /// <summary>
        /// 此记录的错误数量
        /// </summary>
        public int InvalidCount
        {
            get { return this.InvalidBasicCount + this.InvalidSpecialCount + this.InvalidDrResultCount; }
        }

        /// <summary>
        /// 基础项目填写数量
        /// </summary>
        public int BasicFilloutCount { get; set; }

        /// <summary>
        /// 基础错误项目数量
        /// </summary>
        public int InvalidBasicCount { get; set; }

        /// <summary>
        /// 明细项目填写数量
        /// </summary>
        public int SpecialFilloutCount { get; set; }

        /// <summary>
        /// 明细错误项目数量
        /// </summary>
        public int InvalidSpecialCount { get; set; }

        /// <summary>
        /// 扩散法填写项目数量
        /// </summary>
        public int DiskFilloutCount { get; set; }

        /// <summary>
        /// 扩散法错误项目数量
        /// </summary>
        public int InvalidDiskCount { get; set; }

        /// <summary>
        /// 稀释法填写项目数量
        /// </summary>
        public int MicFilloutCount { get; set; }

        /// <summary>
        /// 稀释法错误项目数量
        /// </summary>
        public int InvalidMicCount { get; set; }

        /// <summary>
        /// E-Test填写项目数量
        /// </summary>
        public int EtestFilloutCount { get; set; }

        /// <summary>
        /// E-Test错误项目数量
        /// </summary>
        public int InvalidEtestCount { get; set; }

        ///<summary>
        /// 药敏结果填写总数量
        /// </summary>
        public int DrResultFilloutCount
        {
            // Sum of the three method counts; special tests are counted separately in
            // SpecialFilloutCount.
            get { return this.DiskFilloutCount + this.MicFilloutCount + this.EtestFilloutCount; }
        }

        /// <summary>
        /// 药敏结果错误总数量
        /// </summary>
        public int InvalidDrResultCount
        {
            get { return this.InvalidDiskCount + this.InvalidMicCount + this.InvalidEtestCount; }
        }

        /// <summary>
        /// 已修复的数量
        /// </summary>
        public int FixedCount { get; set; }

        /// <summary>
        /// 未修复的数量
        /// </summary>
        public int NotFixedCount { get; set; }

        /// <summary>
        /// 未修复的试验结果数量 - 可能影响判显的数量
        /// </summary>
        public int NotFixedDrCount { get; set; }

        /// <summary>
        /// 无报告药敏结果（无扩散法、稀释法、E-Test，以下称之为DR药敏结果）
        /// </summary>
        public bool NoDiskMicEtestResult
        {
            // True even when special results exist. NoTestResult is the check that also includes
            // them.
            get { return this.DrResultFilloutCount == 0; }
        }

        /// <summary>
        /// 无任何报告药敏结果（无扩散法、稀释法、E-Test、特殊药敏，以下称之为药敏结果）
        /// </summary>
        public bool NoTestResult
        {
            // Equals DrResultFilloutCount + SpecialFilloutCount == 0.
            get { return (this.DiskFilloutCount + this.MicFilloutCount + this.EtestFilloutCount + this.SpecialFilloutCount) == 0; }
        }

        #region 数据报告

        /// <summary>
        /// 每个病人的报告菌株
        /// </summary>
        public int RptOrgPerPatient { get; set; }

        /// <summary>
        /// 每个病人标本的报告菌株
        /// </summary>
        public int RptOrgPerPatientSpecimen { get; set; }

        /// <summary>
        /// 每个病人带时间的报告菌株
        /// </summary>
        public int RptOrgPerPatientWithTime { get; set; }

        /// <summary>
        /// 每个病人标本带时间的报告菌株
        /// </summary>
        public int RptOrgPerPatientSpecimenWithTime { get; set; }

        /// <summary>
        /// 报告时间间隔
        /// </summary>
        public int RptOrgTimeSpan { get; set; }

        #endregion 数据报告

        #region Ids

        /// <summary>
        /// 菌种群
        /// </summary>
        public string ORGGROUP { get; set; }

        /// <summary>
        /// 菌种科
        /// </summary>
        public string ORGFAMILY { get; set; }

        #endregion Ids
    }
}

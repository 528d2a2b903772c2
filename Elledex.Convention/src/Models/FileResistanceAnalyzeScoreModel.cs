
/*
 * Holds several double scores for one file, plus separate totals for two levels; nothing here
 * derives the totals from the individual scores, so callers must keep them in step.
 */
namespace Elledex.Convention.Models
{
    /// <summary>
    /// 对单个耐药性文件进行评价的结果集合
    /// </summary>
    public class FileResistanceAnalyzeScoreModel
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 外科评价结果
        /// </summary>
        public double OutScore { get; set; }

        public double BloodScore { get; set; }

        /// <summary>
        /// The level-specific organism scores are independent stored values; Level3TotalScore and
        /// Level2TotalScore are not summed from them here.
        /// </summary>
        public double HospitalLevel3OrganismScore { get; set; }
        public double HospitalLevel2OrganismScore { get; set; }

        public double DrugGroupScore { get; set; }

        public double SdrrScore { get; set; }

        /// <summary>
        /// 等级为case的总分
        /// </summary>
        public double Level3TotalScore { get; set; }
        /// <summary>
        /// 等级为Hosp的总分
        /// </summary>
        public double Level2TotalScore { get; set; }
    }
}

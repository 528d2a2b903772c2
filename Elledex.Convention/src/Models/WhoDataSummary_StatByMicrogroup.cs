using System.Collections.Generic;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 按照微生物类别进行统计
    /// </summary>
    public partial class WhoDataSummary
    {
        /// <summary>
        /// 记录与微生物类别关联的标本数量
        /// </summary>
        public IDictionary<string, int> SpecimenTotalByMicrogrpup { get; set; }

        /// <summary>
        /// 记录与微生物类别关联的病例数量
        /// </summary>
        public IDictionary<string, int> PatientTotalByMicrogroup { get; set; }
    }
}

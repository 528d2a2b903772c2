using System.Collections.Generic;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 按照标本进行统计
    /// </summary>
    public partial class WhoDataSummary
    {
        /// <summary>
        /// 按照标本进行统计
        /// 记录与标本相关的细菌标本总数
        /// </summary>
        public IDictionary<string, int> SpecimenTotalBySpecimen { get; set; }

        /// <summary>
        /// 记录与标本相关的病例总数
        /// </summary>
        public IDictionary<string, int> PatientTotalBySpecimen { get; set; }
    }
}

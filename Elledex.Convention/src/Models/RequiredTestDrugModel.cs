using System.Collections.Generic;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 必须检测的药物
    /// </summary>
    public class RequiredTestDrugModel
    {
        /// <summary>
        /// 药物代码
        /// </summary>
        public string DrugCode { get; set; }

        /// <summary>
        /// 药物名称
        /// </summary>
        public string DrugName { get; set; }

        /// <summary>
        /// 药物对应的列名
        /// </summary>
        public IDictionary<string, string> ColumnNames { get; set; }
    }
}

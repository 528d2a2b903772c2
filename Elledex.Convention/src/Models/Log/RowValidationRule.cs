namespace Elledex.Convention.Models.Log
{
    /// <summary>
    /// Row-level validation rule, identified by Code and sorted by RuleType.
    /// </summary>
    public class RowValidationRule
    {
        /// <summary>
        /// 代码
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        public RowValidationRuleType RuleType { get; set; }
    }
}

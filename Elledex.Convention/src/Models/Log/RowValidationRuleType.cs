namespace Elledex.Convention.Models.Log
{
    /// <summary>
    /// 数据行的整体校验规则类型
    /// </summary>
    public enum RowValidationRuleType
    {
        /// <summary>
        /// 提示（如果出现错误，但不影响数据统计，则做提示处理）
        /// </summary>
        Info,
        /// <summary>
        /// 警告（如果出现错误，今仅仅影响部分数据统计，则做警告处理）
        /// </summary>
        Warning,
        /// <summary>
        /// 错误（如果出现错误，但不影响数据统计，则做错误处理）
        /// </summary>
        Error,
        /// <summary>
        /// 致命错误（如果出现错误，影响数据统计，则做好命错误处理）
        /// </summary>
        Fatal,
    }
}

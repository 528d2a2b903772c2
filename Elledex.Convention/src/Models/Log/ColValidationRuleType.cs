/*
 * Four implicit values run from Info at 0 up to Fatal at 3.
 */
namespace Elledex.Convention.Models.Log
{
    /// <summary>
    /// 数据列的校验规则类型
    /// </summary>
    public enum ColValidationRuleType
    {
        Info,
        Warning,
        Error,
        Fatal,
    }
}

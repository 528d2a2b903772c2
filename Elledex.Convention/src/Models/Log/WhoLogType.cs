/*
 * Log entry kinds as bit flags; All is 7, the union of Info, Error and Warning.
 */
namespace Elledex.Convention.Models.Log
{
    /// <summary>
    /// 实体类验证错误日志类型
    /// </summary>
    [System.Flags]
    public enum WhoLogType
    {
        Info = 1,
        Error = 2,
        Warning = 4,
        All = (Info | Error | Warning)
    }
}

/*
 * Records one message string per call as an event log entry.
 */
namespace Elledex.Convention.Services
{
    /// <summary>
    /// 事件日志写入器
    /// </summary>
    public interface IEventLogWriter
    {
        void Write(string message);
    }
}

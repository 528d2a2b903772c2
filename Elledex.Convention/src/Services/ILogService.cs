/*
 * Logging contract with four levels: Info, Warn, Error and Debug. Each level has one overload that
 * takes a message with params arguments and one that also attaches an Exception. The caller
 * chooses the level per call.
 */
using System;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// 用于依据位置和条件进行日志操作的日志服务接口
    /// </summary>
    public interface ILogService
    {
        void Info(string message, params object[] args);

        void Info(Exception exception, string message, params object[] args);

        void Warn(string message, params object[] args);

        void Warn(Exception exception, string message, params object[] args);

        void Error(string message, params object[] args);

        void Error(Exception exception, string message, params object[] args);

        void Debug(string message, params object[] args);

        void Debug(Exception exception, string message, params object[] args);
    }
}

namespace Elledex.Plugins.Core
{
    /// <summary>
    /// 插件写日志事件
    /// </summary>
    public delegate void WriteLogEvent(string logType, string message, int currentPos = -1, int length = -1, object data = null);

    /// <summary>
    /// 合并 LIS 数据时的日志事件
    /// </summary>
    public delegate void MergeLisDataLogEvent(int rowIndex, int rowCount, string logType, string message);

    /// <summary>
    /// 删除 LIS 数据时的日志事件
    /// </summary>
    public delegate void RemoveLisDataLogEvent(int rowIndex, int rowCount, string logType, string message);
}

#region

using System;

#endregion

namespace Elledex.InstrumentQcDataConnector.Models;

/// <summary>
///     Stem文件信息实体
/// </summary>
public class InstrumentQcDataInfoModel
{
    /// <summary>
    ///     文件名
    /// </summary>
    public string FileName { get; set; }

    /// <summary>
    ///     文件HashCode
    /// </summary>
    public string FileHashCode { get; set; }

    /// <summary>
    ///     文件大小
    /// </summary>
    public long FileSize { get; set; }

    /// <summary>
    ///     文件格式（和文件名后缀一致，不带“.”）
    /// </summary>
    public string FileFormat { get; set; }

    /// <summary>
    ///     文件接收时间（客户端）
    /// </summary>
    public DateTime FileReceiveTime { get; set; }

    /// <summary>
    ///     文件路径
    /// </summary>
    public string FilePath { get; set; }

    /// <summary>
    ///     处理状态（0：未开始，1未结束）
    /// </summary>
    public int ProcessState { get; set; }

    /// <summary>
    ///     处理时间（仅处理开始时记录时间）
    /// </summary>
    public DateTime? ProcessTime { get; set; }
}

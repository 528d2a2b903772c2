#region

using System;

#endregion

namespace Elledex.InstrumentQcDataConnector.Models;

/// <summary>
///     stem模型中的标本项目-CAMS系统标本项目映射表
/// </summary>
public class InstrumentQcDataSpecimenMapItem
{
    /// <summary>
    ///     Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    ///     stem模型(模版配置表)中的标本项目编码
    /// </summary>
    public string InstrumentCode { get; set; }

    /// <summary>
    ///     stem模型(模版配置表)中的标本项目英文命名
    /// </summary>
    public string InstrumentEnName { get; set; }

    /// <summary>
    ///     stem模型(模版配置表)中的标本项目中文命名
    /// </summary>
    public string InstrumentCnName { get; set; }

    /// <summary>
    ///     CAMS系统标本字典编码
    /// </summary>
    public string CamsCode { get; set; }

    /// <summary>
    ///     CAMS系统标本项目英文命名
    /// </summary>
    public string CamsEnName { get; set; }

    /// <summary>
    ///     CAMS系统标本项目中文命名
    /// </summary>
    public string CamsCnName { get; set; }

    /// <summary>
    ///     创建人
    /// </summary>
    public string CreatorId { get; set; }

    /// <summary>
    ///     创建时间
    /// </summary>
    public DateTime CreateTime { get; set; }
}

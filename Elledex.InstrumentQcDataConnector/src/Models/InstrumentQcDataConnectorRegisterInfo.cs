#region

using System;

#endregion

namespace Elledex.InstrumentQcDataConnector.Models;

/// <summary>
///     仪器数据连接器注册信息
/// </summary>
public class InstrumentQcDataConnectorRegisterInfo
{
    /// <summary>
    ///     ID，拥有唯一性
    /// </summary>
    public Guid Id { get; set; }

    /// <summary>
    ///     仪器编码
    /// </summary>
    public string Code { get; set; }

    /// <summary>
    ///     仪器名称
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    ///     仪器对接器版本号
    /// </summary>
    public string Version { get; set; }

    /// <summary>
    ///     仪器对接器发布时间
    /// </summary>
    public DateTime PublishDate { get; set; }

    /// <summary>
    ///     仪器对接器提供者（公司名称）
    /// </summary>
    public string Provider { get; set; }

    /// <summary>
    ///     校验码（向量表ID+仪器字典编码+仪器名称+发布时间+版本）
    /// </summary>
    public string CheckNum { get; set; }
}

#region

using System;

#endregion

namespace Elledex.InstrumentQcDataConnector.Models;

/// <summary>
///     stem模型中的微生物项目-CAMS系统微生物项目映射表
/// </summary>
public class InstrumentQcDataOrganismMapItem
{
    /// <summary>
    ///     Id
    /// </summary>
    public long Id { get; set; }

    /// <summary>
    ///     stem模型(模版配置表)中的微生物项目编码
    /// </summary>
    public string InstrumentCode { get; set; }

    /// <summary>
    ///     stem模型(模版配置表)中的微生物项目英文命名
    /// </summary>
    public string InstrumentEnName { get; set; }

    /// <summary>
    ///     stem模型(模版配置表)中的微生物项目中文命名
    /// </summary>
    public string InstrumentCnName { get; set; }

    /// <summary>
    ///     CAMS系统微生物字典编码
    /// </summary>
    public string CamsCode { get; set; }

    /// <summary>
    ///     CAMS系统微生物项目英文命名
    /// </summary>
    public string CamsEnName { get; set; }

    /// <summary>
    ///     CAMS系统微生物项目中文命名
    /// </summary>
    public string CamsCnName { get; set; }

    /// <summary>
    ///     数据来源
    /// </summary>
    public string CodeType { get; set; }

    /// <summary>
    ///     创建人
    /// </summary>
    public string CreatorId { get; set; }

    /// <summary>
    ///     创建时间
    /// </summary>
    public DateTime CreateTime { get; set; }
}

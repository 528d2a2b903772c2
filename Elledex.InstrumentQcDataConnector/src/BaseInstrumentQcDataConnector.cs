#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using Elledex.Convention.Services;
using Elledex.InstrumentQcDataConnector.Models;
using Elledex.Plugins.Core;

#endregion

namespace Elledex.InstrumentQcDataConnector;

/// <summary>
///     仪器数据连接器（适配管理系统 2.6.0 接口体系）
/// </summary>
public abstract class BaseInstrumentQcDataConnector : IInstrumentQcDataConnector
{
    #region 属性

    /// <summary>
    ///     仪器数据连接器注册信息
    /// </summary>
    protected InstrumentQcDataConnectorRegisterInfo _registerInfo;

    /// <summary>
    ///     系统字典服务（管理系统 2.6.0 标准字典服务）
    /// </summary>
    protected IDictionaryService _dictService;

    /// <summary>
    ///     主应用通道（透传 2.6.0 接口契约）
    /// </summary>
    protected IMainAppChannel _mainAppChannel;

    /// <summary>
    ///     微生物字典数据（适配2.6.0格式：名称/编码 → DataRow）
    /// </summary>
    protected IDictionary<string, DataRow> _organismDict;

    /// <summary>
    /// 标本字典数据（适配2.6.0格式：名称/编码 → DataRow）
    /// </summary>
    protected IDictionary<string, DataRow> _specimenDict;

    /// <summary>
    /// 抗生素字典数据（适配2.6.0格式：名称/编码 → DataRow）
    /// </summary>
    protected IDictionary<string, DataRow> _drugDict;

    /// <summary>
    /// 检验项目字典数据（适配2.6.0格式：名称/编码 → DataRow）
    /// </summary>
    protected IDictionary<string, DataRow> _detectFieldDict;

    /// <summary>
    /// 性别字典数据（适配2.6.0格式：名称/编码 → DataRow）
    /// </summary>
    protected IDictionary<string, DataRow> _sexDict;

    /// <summary>
    /// 患者类型字典数据（适配2.6.0格式：名称/编码 → DataRow）
    /// </summary>
    protected IDictionary<string, DataRow> _patTypeDict;

    /// <summary>
    /// 检测结果字典数据（适配2.6.0格式：名称/编码 → DataRow）
    /// </summary>
    protected IDictionary<string, DataRow> _detectResultDict;

    #endregion

    #region 构造方法

    /// <summary>
    ///     构造方法
    /// </summary>
    public BaseInstrumentQcDataConnector()
    {
        // The abstract BuildRegisterInfoInstance runs here, before any derived constructor body,
        // so an override must not read fields that the derived constructor sets.
        _registerInfo = BuildRegisterInfoInstance();
    }

    #endregion

    #region 方法

    #region 注册信息相关的方法

    /// <summary>
    ///     构建注册信息实例
    /// </summary>
    /// <returns></returns>
    protected abstract InstrumentQcDataConnectorRegisterInfo BuildRegisterInfoInstance();

    /// <summary>
    ///     获取仪器数据连接器的注册信息
    /// </summary>
    /// <returns></returns>
    public virtual InstrumentQcDataConnectorRegisterInfo GetRegisterInfo()
    {
        return _registerInfo;
    }

    #endregion

    #region 仪器数据连接器的运行方法

    /// <summary>
    ///     获取仪器数据连接器的状态
    /// </summary>
    /// <returns></returns>
    public abstract InstrumentQcDataConnectorState GetState();

    /// <summary>
    ///     启动仪器数据连接器
    /// </summary>
    /// <returns></returns>
    public abstract InstrumentQcDataConnectorResult Start(WriteLogEvent writeLogEvent,InstrumentConnectorProgressEvent progressEvent);

    /// <summary>
    ///     关闭仪器数据连接器
    /// </summary>
    /// <returns></returns>
    public abstract InstrumentQcDataConnectorResult Close(WriteLogEvent writeLogEvent,InstrumentConnectorProgressEvent progressEvent);

    /// <summary>
    ///     读取配置
    /// </summary>
    /// <returns>连接器配置</returns>
    public abstract InstrumentQcDataConnectorConfig ReadConfig();

    /// <summary>
    ///     写入配置
    /// </summary>
    /// <param name="config">连接器配置</param>
    public abstract void WriteConfig(InstrumentQcDataConnectorConfig config);

    #endregion

    #region 工具方法

    /// <summary>
    ///     获取年龄数值大小
    /// </summary>
    /// <param name="birthdate">出生日期</param>
    /// <returns></returns>
    protected (int age, string ageUnit) GetCurrentAgeInfo(DateTime birthdate)
    {
        // DateTime.Now carries the time of day, so a birthdate with a later time earlier today
        // counts as "in the future" and returns (-1, "").
        var now = DateTime.Now;
        // 出生日期＞当前日期，则
        if (birthdate > now)
            return (-1, "");

        // 出生日期的年+月+日=当前日期的年+月+日，则
        if (birthdate.Year == now.Year && birthdate.Month == now.Month && birthdate.Day == now.Day)
            return (1, "d");

        // 出生日期的年+月=当前日期的年+月，则
        if (birthdate.Year == now.Year && birthdate.Month == now.Month)
            return ((now - birthdate).Days, "d");

        // 出生未满一年，则
        if (birthdate.AddYears(1) > now)
        {
            // Births under one year are counted in weeks and any part week rounds up; for
            // example, 15 days gives 15 / 7 = 2 with remainder 1, so 3 weeks.
            var diffDays = (now - birthdate).Days;
            var days = diffDays / 7;
            var rightDays = diffDays % 7 > 0 ? 1 : 0;
            return (days + rightDays, "w");
        }

        // Calendar years are subtracted, minus one if this year's birthday has not yet arrived:
        // born December 2000 and now January 2020 gives 19 years.
        var age = now.Year - birthdate.Year;
        if (birthdate.Date > now.Date.AddYears(-age))
            age--;
        return (age, "y");
    }

    /// <summary>
    ///     构建校验码（向量表ID+仪器字典编码+仪器名称+发布时间+版本）
    /// </summary>
    /// <param name="info"></param>
    /// <returns></returns>
    protected virtual string BuildCheckNum(InstrumentQcDataConnectorRegisterInfo info)
    {
        // Each field is wrapped in "+" separators and the Id uses the "N" format (32 hex digits,
        // no hyphens) in lower case, so the same register info always yields the same string.
        var checkNum =
            $"+{info.Id.ToString("N").ToLower()}+{info.Code}+{info.Name}+{info.PublishDate.ToString("yyyyMMdd")}+{info.Version}+";
        // Calling ToString on a string returns that same string.
        return checkNum.ToString();
    }


    #endregion

    #region 系统内部字典集处理相关的方法

    /// <summary>
    /// 初始化仪器对接器的字典数据
    /// </summary>
    /// <param name="mainAppChannel">主应用通道</param>
    public virtual void InitResources(IMainAppChannel mainAppChannel)
    {
        // The channel must be non-null; the dictionary service is taken from it before any
        // dictionary is loaded.
        _mainAppChannel = mainAppChannel;
        _dictService = _mainAppChannel.GetSystemDictionaryService();
        // 初始化微生物字典（2.6.0格式：名称/编码 → DataRow）
        _organismDict = _dictService.GetOrganismRows(true);
        // 初始化标本字典
        _specimenDict = _dictService.GetSpecimenRows(true);
        // 初始化抗生素字典
        _drugDict = _dictService.GetDrugRows(true);
        // 初始化项目字典
        _detectFieldDict = _dictService.GetDetectFieldRows(true);
        // 初始化性别字典
        _sexDict = _dictService.GetSexRows(true);
        // 初始化患者类型字典
        _patTypeDict = _dictService.GetPatTypeRows(true);
        // 初始化结果字典
        _detectResultDict = _dictService.GetDetectRows(true);
    } 


    #endregion


    #endregion
}

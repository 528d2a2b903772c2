#region

using Elledex.Convention.Services;
using Elledex.InstrumentQcDataConnector.Models;
using Elledex.Plugins.Core;

#endregion

namespace Elledex.InstrumentQcDataConnector;

/// <summary>
///     仪器数据连接器接口（适配管理系统 2.6.0 规范）
///     适用于所有第三方仪器，支持多种通讯协议
/// </summary>
public interface IInstrumentQcDataConnector
{
    #region 注册信息相关的方法

    /// <summary>
    ///     获取仪器数据连接器的注册信息
    /// </summary>
    /// <returns></returns>
    InstrumentQcDataConnectorRegisterInfo GetRegisterInfo();

    #endregion

    #region 仪器数据连接器的运行方法

    /// <summary>
    /// 初始化疾控系统相关的资源（仅在第一次运行，将对应的资源数据加载到内存中）
    /// </summary>
    /// <returns></returns>
    void InitResources(IMainAppChannel mainAppChannel);

    /// <summary>
    ///     获取仪器数据连接器的状态
    /// </summary>
    /// <returns></returns>
    InstrumentQcDataConnectorState GetState();

    /// <summary>
    ///     启动仪器数据连接器
    /// </summary>
    /// <returns></returns>
    InstrumentQcDataConnectorResult Start(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent);

    /// <summary>
    ///     关闭仪器数据连接器
    /// </summary>
    /// <returns></returns>
    InstrumentQcDataConnectorResult Close(WriteLogEvent writeLogEvent, InstrumentConnectorProgressEvent progressEvent);

    /// <summary>
    ///     读取配置
    /// </summary>
    /// <returns>连接器配置</returns>
    InstrumentQcDataConnectorConfig ReadConfig();

    /// <summary>
    ///     写入配置
    /// </summary>
    /// <param name="config">连接器配置</param>
    void WriteConfig(InstrumentQcDataConnectorConfig config);

    #endregion
}

#region

using System.Collections.Generic;

#endregion

namespace Elledex.InstrumentQcDataConnector.Models;

/// <summary>
///     仪器数据解析器结果
/// </summary>
public class InstrumentQcDataConnectorResolveResult : InstrumentQcDataConnectorResult
{
    /// <summary>
    ///     数据文件基本信息
    /// </summary>
    public InstrumentQcDataInfoModel DataFileInfo { get; set; }

    /// <summary>
    ///     解析后的数据项
    /// </summary>
    public IDictionary<string, dynamic> Items => Data as IDictionary<string, dynamic>;

    /// <summary>
    ///     返回成功信息
    /// </summary>
    /// <param name="data"></param>
    /// <param name="message"></param>
    /// <returns></returns>
    public static InstrumentQcDataConnectorResolveResult Success(object data = null, string message = "成功！")
    {
        // Result 0 marks success in the result enum; Items only returns a value when the data
        // passed in is an IDictionary<string, dynamic>, and is otherwise null.
        return new InstrumentQcDataConnectorResolveResult
            { Result = 0, Message = message, Data = data };
    }
}

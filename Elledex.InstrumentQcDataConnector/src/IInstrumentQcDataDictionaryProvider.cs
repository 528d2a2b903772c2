#region

using System.Collections.Generic;
using Elledex.InstrumentQcDataConnector.Models;

#endregion

namespace Elledex.InstrumentQcDataConnector;

/// <summary>
///     仪器字典服务接口 - 提供疾控系统的各种字典发送到仪器对接器内存里，便于解析
/// </summary>
public interface IInstrumentQcDataDictionaryProvider
{
    /// <summary>
    ///     根据仪器对接器的注册信息中唯一标识获取仪器数据字典厂商名（默认：CAMS）
    ///     此值要与数据推送端的请求头DictProvider的值一致
    ///     相当于给数据字典模块上keys，用于区分不同厂商的字典
    /// </summary>
    /// <returns></returns>
    string GetProviderUniqueName();

    /// <summary>
    ///     获取抗生素转换字典数据（仪器对应的）
    /// </summary>
    /// <param name="forceRefresh"></param>
    /// <returns></returns>
    IDictionary<string, InstrumentQcDataAntiMapItem> GetAntibioticMapDictionary(bool forceRefresh);

    /// <summary>
    ///     获取微生物转换字典数据（仪器对应的）
    /// </summary>
    /// <param name="forceRefresh"></param>
    /// <returns></returns>
    IDictionary<string, InstrumentQcDataOrganismMapItem> GetOrganismMapDictionary(bool forceRefresh);

    /// <summary>
    ///     获取标本转换字典数据（仪器对应的）
    /// </summary>
    /// <param name="forceRefresh"></param>
    /// <returns></returns>
    IDictionary<string, InstrumentQcDataSpecimenMapItem> GetSpecimenMapDictionary(bool forceRefresh);
}

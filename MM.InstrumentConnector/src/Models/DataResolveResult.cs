namespace Elledex.InstrumentConnector.Models
{
    /// <summary>
    /// 数据解析结果：0 成功，1 数据为空，2 数据文件不存在，3 数据文件中没有数据
    /// </summary>
    public enum DataResolveResult
    {
        SUCCESS = 0,
        E_DATA_ITEM_IS_NULL = 1,
        E_DATA_FILE_IS_NOT_EXISTS = 2,
        E_FILE_DATA_IS_NULL = 3,

        DataItemInvalid = E_DATA_ITEM_IS_NULL,
        DataFileNotExisting = E_DATA_FILE_IS_NOT_EXISTS,
        DataFileEmpty = E_FILE_DATA_IS_NULL,
    }

    /// <summary>
    /// 数据文件处理状态：0 - 未解析
    /// </summary>
    public enum BusinessInfoProcessState
    {
        WAITING = 0,
    }
}

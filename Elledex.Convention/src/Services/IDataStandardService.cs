/*
 * Receives a DataTable and returns a DataTable that carries localized captions.
 */
using System.Data;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// 标准化数据字典服务
    /// </summary>
    public interface IDataStandardService
    {
        DataTable AddLocalCaptions(DataTable dataTable);        
    }
}

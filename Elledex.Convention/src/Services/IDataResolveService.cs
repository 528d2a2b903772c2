/*
 * Reads a data file, given by path or supplied as a stream, and returns its contents as a DataSet.
 */
using System.Data;
using System.IO;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// 处理各种格式的数据文件，并返回一个携带WHONET原始细菌药敏数据的DataTable。
    /// </summary>
    public interface IDataResolveService
    {
        DataSet Open(string fileName);

        DataSet Open(Stream stream);
    }
}

/*
 * Reads a data file by name and returns its case records as an indexed list.
 */
using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// 用于找出数据文件中有效数据的接口
    /// </summary>
    public interface IExternalDataFileResolveService
    {
        IList<CaseDataModel> Resolve(string dataFileName);
    }
}

/*
 * Manages workspaces: create or open one by file name, close it, or save it under a new file name,
 * which returns a Workspace.
 */
using System.Data;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// 用于提供工作空间创建、读写、关闭等操作的WorkspaceService的接口。
    /// </summary>
    public interface IWorkspaceService
    {
        Workspace Create(string fileName);

        Workspace Open(string workspaceFileName);

        void Close(Workspace workspace);

        Workspace SaveAs(Workspace workspace, string fileName);

        /// <summary>
        /// Imports a data file into a workspace; the flag asks that format errors be corrected.
        /// </summary>
        ExternalDataFile Import(Workspace workSpace, string dataFileName, bool correctFormatError);

        /// <summary>
        /// Same as above, but takes an already-read raw table; the file name is still passed
        /// alongside it.
        /// </summary>
        ExternalDataFile Import(Workspace workSpace, DataTable rawWhonetDataTable, string dataFileName, bool correctFormatError);
    }
}

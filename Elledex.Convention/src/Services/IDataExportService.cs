/*
 * Writes a DataTable to the named output file; the flag requests a backup when that file already
 * exists.
 */
using System.Data;

namespace Elledex.Convention.Services
{
    /// <summary>
    /// 导出ChinetData到指定格式的文件的服务接口
    /// </summary>
    public interface IDataExportService
    {
        void SaveAs(DataTable dataSource, string outputFileName, bool autoBackupIfFileExists);
    }
}

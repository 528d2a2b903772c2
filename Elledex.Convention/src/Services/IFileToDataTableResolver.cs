/*
 * Single-method contract: Execute reads the named file and hands back its contents as a DataTable.
 */
using System.Data;

namespace Elledex.Convention.Services
{
    public interface IFileToDataTableResolver
    {
        /// <summary>
        /// 从带路径的完整文件名（包含名称和扩展名）从打开一个文件，解析其内容并返回一个DataTable。
        /// </summary>
        /// <param name="fullFileName"></param>
        /// <returns></returns>
        DataTable Execute(string fullFileName);
    }
}

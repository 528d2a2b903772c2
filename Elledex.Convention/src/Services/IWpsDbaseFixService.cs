/*
 * DetectFile inspects a dBase file and Execute repairs it. Output goes to an automatically
 * generated new file or to a given path, which defaults to null.
 */
namespace Elledex.Convention.Services
{
    /// <summary>
    /// 用于处理WPS格式的whonet.dbase3文件中包含的部分“无效字节”的修正服务的接口
    /// </summary>
    public interface IWpsDbaseFixService
    {
        int DetectFile(string dbaseFileName);

        int Execute(string dbaseFileName, bool autoGenerateNewFile);

        int Execute(string dbaseFileName, string fixedFileName = null);
    }
}

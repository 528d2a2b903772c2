using System.IO;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataResolver
{
/// <summary>
/// Works out a DataFileFormat from a disk file or a stream. expectFileExt is passed alongside, so
/// the extension is not the only input.
/// </summary>
public interface IFileFormatResolver
{
    /// <summary>
    /// 从磁盘文件中识别出系统标准格式的文件枚举
    /// </summary>
    /// <param name="fullFileName"></param>
    /// <param name="expectFileExt"></param>
    /// <returns></returns>
    DataFileFormat GetFormatFromDiskFile(string fullFileName, string expectFileExt);

    /// <summary>
    /// 从文件流中识别出系统标准格式的文件枚举
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="expectFileExt"></param>
    /// <returns></returns>
    DataFileFormat GetFormatFromStream(Stream stream, string expectFileExt);
}
}

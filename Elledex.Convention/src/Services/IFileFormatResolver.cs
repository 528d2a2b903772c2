/*
 * Determines a DataFileFormat for a disk file or a stream, weighed against the file extension the
 * caller expects.
 */
using System.IO;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    public interface IFileFormatResolver
    {
        DataFileFormat GetFormatFromDiskFile(string fullFileName, string expectFileExt);

        DataFileFormat GetFormatFromStream(Stream stream, string expectFileExt);
    }
}

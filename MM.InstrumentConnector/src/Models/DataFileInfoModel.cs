/*
 * Describes one received data file by name, path, hash, size, format and receive time, plus a
 * numeric processing state and optional processing time.
 */
using System;

namespace Elledex.InstrumentConnector.Models
{
    public class DataFileInfoModel
    {
        public string FileName { get; set; }
        public string FileHashCode { get; set; }
        public long FileSize { get; set; }
        public string FileFormat { get; set; }
        public DateTime FileReceiveTime { get; set; }
        public string FilePath { get; set; }
        public int ProcessState { get; set; }
        public DateTime? ProcessTime { get; set; }
    }
}

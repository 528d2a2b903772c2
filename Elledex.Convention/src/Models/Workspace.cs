/*
 * Groups a workspace's metadata with its data, its raw external files and its filtered data sets.
 */
using System;
using System.Collections.Generic;

namespace Elledex.Convention.Models
{
    public class Workspace
    {
        public Workspace()
        {
            // All three lists start empty, so items can be added at once; the setters still allow
            // replacing them.
            RawDataFileList = new List<ExternalDataFile>();
            FilteredDataList = new List<FilteredData>();
            Data = new List<ChinetData>();
        }

        public Guid Code { get; set; }

        public string Name { get; set; }

        public string Author { get; set; }

        public string Organ { get; set; }

        public DateTime? CreatedOn { get; set; }

        public DateTime? UpdatedOn { get; set; }

        public IList<ChinetData> Data { get; set; }

        public IList<ExternalDataFile> RawDataFileList { get; set; }

        public IList<FilteredData> FilteredDataList { get; set; }
    }
}

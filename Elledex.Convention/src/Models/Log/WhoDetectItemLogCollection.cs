/*
 * Keeps a list of check items, each with class, name, status and message total. The Add overload
 * builds one entry and stamps it with the current local time.
 */
using System.Collections.Generic;

namespace Elledex.Convention.Models.Log
{
    public class WhoDetectItemLog
    {
        public string Class { get; set; }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public WhoDetectItemStatus Status { get; set; }

        public int MessageTotal { get; set; }

        public System.DateTime CreatedOn { get; set; }
    }

    public class WhoDetectItemLogCollection : List<WhoDetectItemLog>
    {
        public void Add(string aClass, string aName, string aDisplayName, WhoDetectItemStatus aStatus, int aMessageTotal)
        {
            // Calls List.Add with the new object; CreatedOn uses local time, not UTC.
            this.Add(new WhoDetectItemLog() { Class = aClass, Name = aName, DisplayName = aDisplayName, Status = aStatus , MessageTotal = aMessageTotal, CreatedOn = System.DateTime.Now});
        }
    }
}

using System;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// Holds one version string with an optional release time and a comment.
    /// </summary>
    public class VersionInfo
    {
        public string Version { get; set; }

        public DateTime? ReleaseTime { get; set; }

        public string Comment { get; set; }
    }
}

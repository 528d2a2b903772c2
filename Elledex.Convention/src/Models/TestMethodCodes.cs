using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;

namespace Elledex.Convention.Models
{
    /// <summary>
    /// 试验方法代码
    /// </summary>
    public class TestMethodCodes
    {
        /// <summary>
        /// 纸片扩散法代码
        /// </summary>
        public const string DISK = "DISK";

        /// <summary>
        /// 稀释法代码
        /// </summary>
        public const string MIC = "MIC";

        /// <summary>
        /// E-test代码
        /// </summary>
        public const string ETEST = "ETEST";
    }
}

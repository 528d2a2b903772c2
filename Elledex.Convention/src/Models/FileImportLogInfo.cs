/*
 * Holds one string property named test and no behaviour.
 */
namespace Elledex.Convention.Models
{
    public class FileImportLogInfo
    {
        public string test { get; set; }
    }
}

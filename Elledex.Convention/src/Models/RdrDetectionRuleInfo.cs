/*
 * Plain descriptor holding a code, names, display order, description, report level and detection
 * method; nothing is validated here.
 */
namespace Elledex.Convention.Models
{
    public class RdrDetectionRuleInfo
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string LocalName { get; set; }
        public int DisplayOrder { get; set; }
       
        public string Description { get; set; }
       
        public int ReportLevel { get; set; }
        public string DetectionMethod { get; set; }
    }
}

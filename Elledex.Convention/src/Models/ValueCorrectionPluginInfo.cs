/*
 * Holds a value correction plugin's code, name and description.
 */
namespace Elledex.Convention.Models
{
    public class ValueCorrectionPluginInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }
    }
}

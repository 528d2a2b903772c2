/*
 * Describes one column validation rule as plain data: code, name, expression text, description and
 * rule type.
 */
using Newtonsoft.Json;

namespace Elledex.Convention.Models.Log
{
    public class ColValidationRule
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public string Expression { get; set; }
        public string Description { get; set; }
        public ColValidationRuleType RuleType { get; set; }
    }
}

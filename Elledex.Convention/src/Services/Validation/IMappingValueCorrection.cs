/*
 * Corrects a raw value for a given key, giving the new value through an out parameter and
 * returning an int.
 */
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Validation
{
    public interface IMappingValueCorrection
    {
        ValueCorrectionPluginInfo GetInfo();

        int Correct(string key, string rawValue, out string newValue);
    }
}

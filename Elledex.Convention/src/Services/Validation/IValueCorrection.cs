/*
 * Corrects one raw test value, giving the new value through an out parameter and returning an int.
 */
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Validation
{
    public interface IValueCorrection
    {
        ValueCorrectionPluginInfo GetInfo();

        int Correct(string rawValue, out string newTestValue);
    }
}

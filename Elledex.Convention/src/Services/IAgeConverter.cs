/*
 * Turns a text or numeric age into an AgeModel, and splits an age string into its number part and
 * its unit part.
 */
using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    public interface IAgeConverter
    {
        AgeModel ToAge(string ageValue);

        AgeModel ToAge(double ageValue);

        string GetAgeNumber(string ageString);

        string GetAgeUnit(string ageString);
    }
}

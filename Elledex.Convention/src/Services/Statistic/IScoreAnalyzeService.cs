/*
 * Produces a ShangHaiScoreModel from an ExternalDataFile.
 */
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Statistic
{
    public interface IScoreAnalyzeService
    {
        ShangHaiScoreModel Execute(ExternalDataFile dataFile);
    }
}

/*
 * Opens connections to the user lab, standard, lab settings, LIS configuration and guideline
 * databases, and opens or closes the user connections as one group.
 */
using System.Data;

namespace Elledex.Convention.Services
{
    public interface IDatabaseConnections
    {
        IDbConnection OpenUserLabDatabase();

        IDbConnection OpenStandardDatabase();

        IDbConnection OpenLabSettingsDatabase();

        IDbConnection OpenLisConfigDatabase();

        IDbConnection OpenGuidelineDatabase();

        void OpenAllUserConnections();

        void CloseAllUserConnections();
    }
}

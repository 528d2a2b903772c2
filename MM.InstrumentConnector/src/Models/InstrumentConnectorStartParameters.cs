/*
 * Wraps one database connection typed as the IDbConnection interface.
 */
using System.Data;

namespace Elledex.InstrumentConnector.Models
{
    public class InstrumentConnectorStartParameters
    {
        public IDbConnection DbConnection { get; set; }
    }
}

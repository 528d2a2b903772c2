/*
 * Queries breakpoints for a guideline name. Params arrays of organism, organism group, drug or
 * drug-field codes can narrow the query. Helpers key a breakpoint sequence into a dictionary and
 * render one breakpoint as text.
 */
using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    public interface IBreakpointService
    {
        IList<BreakPoint> Get(string guideline);

        IList<BreakPoint> GetByOrganisms(string guideline, params string[] organisms);

        IList<BreakPoint> GetByOrgGroups(string guideline, params string[] orgGroups);

        IList<BreakPoint> GetByDrugCodes(string guideline, params string[] drugs);

        IList<BreakPoint> GetByDrugFieldCode(string guideline, params string[] drugFieldCodes);

        IDictionary<string, BreakPoint> ConvertToDictionary(IEnumerable<BreakPoint> source);

        string BreakPointToString(BreakPoint breakPoint);
    }
}

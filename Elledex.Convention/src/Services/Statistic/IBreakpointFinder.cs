/*
 * Finds the breakpoint for a WHO code, an organism and a specimen type in a dictionary the caller
 * supplies.
 */
using System.Collections.Generic;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Statistic
{
    public interface IBreakpointFinder
    {
        BreakPointModel Execute(IDictionary<string,BreakPointModel> breakpoints, string whoCode,IOrganismModel organismModel, string specType);
    }
}

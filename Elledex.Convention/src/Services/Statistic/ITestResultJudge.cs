/*
 * Judges a test value against a breakpoint, either a breakpoint given directly or one looked up
 * from a dictionary.
 */
using System.Collections.Generic;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Statistic
{
    public interface ITestResultJudge
    {
        TestResult Execute(string astValue, BreakPointModel bpModel);

       /// <summary>
       /// Looks up the breakpoint from organism, group, genus and specimen type, judges against it,
       /// and returns the breakpoint used through hitBreakpoint.
       /// </summary>
       TestResult Execute(string astValue, string columnName, string organismCode, string orgGroup, string orgGenus,
  string specType, IDictionary<string, BreakPointModel> breakpoints, out BreakPointModel hitBreakpoint);
    }
}

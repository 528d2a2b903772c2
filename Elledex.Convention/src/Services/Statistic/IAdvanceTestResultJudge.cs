/*
 * Judges a test value against one breakpoint, or against a list of breakpoints. The list form
 * returns one TestResult per breakpoint, keyed by that breakpoint.
 */
using System.Collections.Generic;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Statistic
{
    public interface IAdvanceTestResultJudge
    {
        TestResult Execute(string testValue, AdvanceBreakPointModel breakPoint);
        IDictionary<AdvanceBreakPointModel, TestResult> Execute(string testValue,
     IList<AdvanceBreakPointModel> breakPointList);
    }
}

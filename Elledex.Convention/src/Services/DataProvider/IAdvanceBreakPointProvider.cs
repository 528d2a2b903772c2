/*
 * Loads advanced breakpoints for a numeric guideline id, either as a list or as a string-keyed
 * dictionary. ConvertToDictionary turns an already-loaded list into that keyed form.
 */
using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataProvider
{
    public interface IAdvanceBreakPointProvider
    {
        IList<AdvanceBreakPointModel> GetByGuideline(long guidelineId);

        IDictionary<string, AdvanceBreakPointModel> GetDictionaryByGuideline(long guidelineId);

        IDictionary<string, AdvanceBreakPointModel> ConvertToDictionary(IList<AdvanceBreakPointModel> breakPointList);
    }
}

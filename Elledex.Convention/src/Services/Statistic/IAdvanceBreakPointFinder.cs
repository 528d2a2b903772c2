/*
 * Picks one AdvanceBreakPointModel from a string-keyed dictionary for a field, an organism and a
 * specimen. The organism and specimen can be given either as codes or as models. When the caller
 * omits breakPointCategory, it defaults to "NORM".
 */
using System.Collections.Generic;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.Statistic
{
    public interface IAdvanceBreakPointFinder
    {
        AdvanceBreakPointModel Execute(IDictionary<string, AdvanceBreakPointModel> breakPointDictionary, string fieldCode, string organismCode, string specimenCode, string breakPointCategory = "NORM");
        AdvanceBreakPointModel Execute(IDictionary<string,AdvanceBreakPointModel> breakPointDictionary,string fieldCode, IOrganismModel organismInfo, ISpecimenModel specimenInfo, string breakPointCategory = "NORM");
    }
}

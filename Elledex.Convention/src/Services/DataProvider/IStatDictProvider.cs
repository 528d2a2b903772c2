/*
 * Gives organism detail models in a dictionary keyed by string.
 */
using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataProvider
{
    public interface IStatDictProvider
    {
        IDictionary<string, IOrganismModel> GetOrganismDetailDictionary();
    }
}

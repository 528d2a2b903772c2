/*
 * Contract for a named source of mapping dictionaries that pair instrument codes with Cams codes
 * for antibiotics, organisms and specimens; each getter takes a forceRefresh flag.
 */
using Elledex.InstrumentConnector.Models;
using System.Collections.Generic;

namespace Elledex.InstrumentConnector
{
    public interface IInstrumentDictionaryProvider
    {
        string GetProviderUniqueName();

        IDictionary<string, InstrumentCamsAntiMapItem> GetAntibioticMapDictionary(bool forceRefresh);

        IDictionary<string, InstrumentCamsOrganismMapItem> GetOrganismMapDictionary(bool forceRefresh);

        IDictionary<string, InstrumentCamsSpecimenMapItem> GetSpecimenMapDictionary(bool forceRefresh);
    }
}

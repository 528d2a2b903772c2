/*
 * Lookups over the system data dictionaries. Most methods return DataRow objects keyed by string
 * for one dictionary, such as drugs, organisms, specimens, departments or regions. Each takes a
 * retrieve flag that the implementation interprets. LoadAllDataToCache fills a cache in one call,
 * GetVersion reports the dictionary version, and GetColumnLocalCaptionDict maps strings to strings
 * for local captions.
 */
using System.Collections.Generic;
using System.Data;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    public interface IDictionaryService
    {
        VersionInfo GetVersion();

        void LoadAllDataToCache();

        IDictionary<string, string> GetColumnLocalCaptionDict();

        IDictionary<string, DataRow> GetCountryRows(bool retrieve);

        IDictionary<string, DataRow> GetDrugRows(bool retrieve);

        IDictionary<string, DataRow> GetDrugClassRows(bool retrieve);

        IDictionary<string, DataRow> GetDrugSubClassRows(bool retrieve);

        IDictionary<string, DataRow> GetStandardFieldRows(bool retrieve);

        IDictionary<string, DataRow> GetDetectFieldRows(bool retrieve);

        IDictionary<string, DataRow> GetDetectRows(bool retrieve);

        IDictionary<string, DataRow> GetDrugTestMethodFieldRows(bool retrieve);

        IDictionary<string, DataRow> GetCarssDepartmentClassRows(bool retrieve);

        IDictionary<string, DataRow> GetCarssDepartmentRows(bool retrieve);

        IDictionary<string, DataRow> GetOrganismRows(bool retrieve);

        IDictionary<string, DataRow> GetOrganismClassRows(bool retrieve);

        IDictionary<string, DataRow> GetOrganismAndOrganismClassRows(bool retrieve);

        IDictionary<string, DataRow> GetOrganismTypeRows(bool retrieve);

        IDictionary<string, DataRow> GetOriginRows(bool retrieve);

        IDictionary<string, DataRow> GetPatTypeRows(bool retrieve);

        IDictionary<string, DataRow> GetSexRows(bool retrieve);

        IDictionary<string, DataRow> GetSpecimenRows(bool retrieve);

        IDictionary<string, DataRow> GetSpecimenClassRows(bool retrieve);

        IDictionary<string, DataRow> GetWardTypeRows(bool retrieve);

        /// <summary>
        /// Returns the raw table for one dictionary chosen by key name. The DictionaryNames
        /// constants hold such names. Here retrieve defaults to false.
        /// </summary>
        DataTable GetDictRawData(string keyName, bool retrieve = false);

        /// <summary>
        /// These two return typed ISpecimenModel and IOrganismModel values instead of DataRow
        /// objects.
        /// </summary>
        IDictionary<string, ISpecimenModel> GetSpecimenDict(bool retrieve);

        IDictionary<string, IOrganismModel> GetOrganismDict(bool retrieve);

        IDictionary<string, DataRow> GetRegion(bool retrieve);

        /// <summary>
        /// The parent id is nullable, so a null parent can be passed as its own value.
        /// </summary>
        IDictionary<string, DataRow> GetRegionByParentId(long? parentId, bool retrieve);

        IDictionary<string, DataRow> GetRegionByLayerCode(string layerCode, bool retrieve);

        IDictionary<string, DataRow> GetProvince(bool retrieve);

        IDictionary<string, DataRow> GetMethodRows(bool retrieve);

        /// <summary>
        /// The two mapping getters match the two ward mapping names in DictionaryNames.
        /// </summary>
        IDictionary<string, DataRow> GetWardCarssDepartmentMappingRows(bool retrieve);

        IDictionary<string, DataRow> GetWardCarssDepartmentMapping2Rows(bool retrieve);
    }
}

/*
 * Loads and saves antibiotic mapping rows as a DataTable, and deletes a row by numeric id.
 */
using System.Data;

namespace Elledex.Convention.Services.LisMapping
{
    public interface ILisAntibioticDictMappingService
    {
        DataTable GetData();

        int SaveData(DataTable data);

        void Delete(long id);
    }
}

/*
 * Loads, saves and deletes standard field mapping rows held in a DataTable, and can also load the
 * rows for an integer mapping mode.
 */
using System.Data;

namespace Elledex.Convention.Services.LisMapping
{
    public interface ILisStandardFieldMappingService
    {
        DataTable GetData();
        DataTable GetDataByMappingMode(int mode);

        int SaveData(DataTable data);

        void Delete(long id);
    }
}

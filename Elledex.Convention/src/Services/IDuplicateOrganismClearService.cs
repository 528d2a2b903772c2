/*
 * Execute takes a source DataTable and returns the resulting DataTable.
 */
using System.Data;

namespace Elledex.Convention.Services
{
    public interface IDuplicateOrganismClearService
    {
        DataTable Execute(DataTable source);
    }
}

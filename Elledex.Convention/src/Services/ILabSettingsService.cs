/*
 * Reads a lab's base info by lab id as a raw DataTable or a typed LabInfoModel; SetBaseInfo writes
 * a DataTable back.
 */
using System.Data;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    public interface ILabSettingsService
    {
        DataTable GetBaseInfo(string labId);

        LabInfoModel GetStrongTypeBaseInfo(string labId);

        void SetBaseInfo(DataTable data);
    }
}

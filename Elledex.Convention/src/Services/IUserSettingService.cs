/*
 * Gets and replaces user settings as a dictionary of UserSettingItem values keyed by string.
 */
using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services
{
    public interface IUserSettingService
    {
        IDictionary<string, UserSettingItem> Get();

        void Set(IDictionary<string, UserSettingItem> settings);
    }
}

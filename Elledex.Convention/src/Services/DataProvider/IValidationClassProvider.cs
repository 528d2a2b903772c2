/*
 * Gives validation classes keyed by long id, plus a table from message code to class id; the two
 * can be chained to find a message's class.
 */
using System.Collections.Generic;

using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataProvider
{
    public interface IValidationClassProvider
    {
        IDictionary<long, ValidationClassModel> GetAll();

        IDictionary<string, long> GetMessageCodeClassIdMapTable();
    }
}

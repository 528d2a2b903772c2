/*
 * Looks up validation messages by code, such as the ValidationMessageCodes constants, as a model,
 * as formatted text, or as the whole string-keyed list.
 */
using System.Collections.Generic;
using Elledex.Convention.Models;

namespace Elledex.Convention.Services.DataProvider
{
    public interface IValidationMessageProvider
    {
        ValidationMessageModel GetMessageByCode(string messageCode);

        string GetFormatted(string messageCode, params object[] args);

        IDictionary<string, ValidationMessageModel> GetList();
    }
}

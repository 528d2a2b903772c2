/*
 * Shows an error to the user with a title and either a message or an Exception, and returns an
 * int.
 */
using System;

namespace Elledex.Convention.Services
{
    public interface IShowExceptionService
    {
        int ShowErrorInfo(string title, string errorMessage);

        int ShowErrorInfo(string title, Exception exception);
    }
}

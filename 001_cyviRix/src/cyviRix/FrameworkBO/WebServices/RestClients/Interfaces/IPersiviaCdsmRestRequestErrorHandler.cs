/*
 * Error helpers for requests typed by result T: they format a message from an exception and URL,
 * add an exception to an error report, turn a failed response into a CommandResult of T, and log
 * errors.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Interfaces
{
    public interface IPersiviaCdsmRestRequestErrorHandler<T>
    {
        string FormatErrorMessageFromException(string localMessage, string url, Exception ex);
        void AddToErrorReport( ObjectContext oc, Exception ex
            , System.Diagnostics.StackTrace stackTrace
            , string notes = "Communication Error" );
        Task<CommandResult<T>> RequestFailedAsync(HttpResponseMessage response, string action);
        void LogError(string error, Exception ex = null);
    }
}

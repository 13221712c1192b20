using System;
using cyviRix.Framework.Interfaces;

namespace AppService.Core.ErrorLogging
{
    /// <summary>
    /// Error reports for the support team, and the message a user sees instead.
    /// </summary>
    public interface IErrorLoggingService
    {
        string GenerateFriendlyErrorMessage(string objectNotAvailableName);

        void WriteErrorReport(IContext ctx, string exceptionMessage, string notesToSave, string username);

        void WriteErrorReport(IContext ctx, Exception ex, string notesToSave, string username);
    }
}

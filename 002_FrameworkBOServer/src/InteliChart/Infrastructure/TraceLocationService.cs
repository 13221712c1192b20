/*
 * Builds an "InteliChart: Member @ file:line" prefix for log lines from compiler-supplied caller
 * information, so callers pass no arguments and get their own member, file and line.
 */
using System.Runtime.CompilerServices;

namespace FrameworkBO.Server.InteliChart.Infrastructure
{
    /// <summary>
    /// Use log statements like this: _logger.Instance().ErrorFormat($"{TraceLocationService.TraceLocation()} -- Check db");
    /// </summary>
    public static class TraceLocationService
    {
        public static string TraceLocation([CallerMemberName] string memberName = "", [CallerFilePath] string sourceFilePath = "", [CallerLineNumber] int sourceLineNumber = 0)
        {
            return "InteliChart: " + memberName + " @ " + sourceFilePath + ":" +  sourceLineNumber;
        }
    }
}

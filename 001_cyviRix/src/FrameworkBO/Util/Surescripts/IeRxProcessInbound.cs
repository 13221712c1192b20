using Neo.Core;

namespace FrameworkBO.Util.Surescripts
{
    /// <summary>
    /// Processes one inbound e-prescribing message (a response, request or directory download) and reports how
    /// it went.
    /// </summary>
    public interface IeRxProcessInbound
    {
        bool ProcessInboundMessage();
        ProcessingErrorType ErrorType { get; }
        string getErrorMessage();
        string getRequestType();
        IEntityObject eRxOutbound { get; }
    }
}

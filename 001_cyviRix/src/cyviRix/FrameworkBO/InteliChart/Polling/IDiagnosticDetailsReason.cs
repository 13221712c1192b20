/*
 * First builder step, whose WithReason takes the reason and returns the optional values stage.
 */
namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    public interface IDiagnosticDetailsReason
    {
        IDiagnosticDetailsOptionalValues WithReason(string reason);
    }
}

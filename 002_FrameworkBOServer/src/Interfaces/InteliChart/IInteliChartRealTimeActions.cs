using AppService.Core.Models.InteliChart;
using AppService.Frameworks.Validation;

namespace FrameworkBO.Server.Interfaces.InteliChart
{
    /// <summary>
    /// On-demand pushes of a document or a statement to the portal (implemented by
    /// InteliChartRealTimeActions).
    /// </summary>
    public interface IInteliChartRealTimeActions
    {
        CommandResult SendDocument(SendDocumentDataCallbackDto sendDocumentDataCallbackDto);
        CommandResult<IcCallbackEventResponseDto> SendStatement(SendStatementDataCallbackDto sendStatementDto);
    }
}

/*
 * Sends a single document or statement to InteliChart on demand. Each method asks the processor
 * factory for the processor and config registered under a fixed name, parses the vendor id from
 * the callback as a Guid, serialises it into a payload-parameters object with Json.NET and sends
 * it through the processor, then maps the send result to a CommandResult.
 */
using System;
using AppService.Core.Models.InteliChart;
using AppService.Frameworks.Validation;
using FrameworkBO.MobileLogging;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.Interfaces.InteliChart;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Infrastructure;

//This class is intended for realtime send to Ic
public class InteliChartRealTimeActions: IInteliChartRealTimeActions
{
    private readonly IInteliChartRequestProcessorFactory _inteliChartRequestProcessorFactory;
    private readonly IMobileLog _logger = MobileLogger.Current;

    public InteliChartRealTimeActions(
        IInteliChartRequestProcessorFactory inteliChartRequestProcessorFactory
    )
    {
        _inteliChartRequestProcessorFactory = inteliChartRequestProcessorFactory;
    }

    public CommandResult SendDocument(SendDocumentDataCallbackDto sendDocumentDataCallbackDto)
    {
        var (processor, processorConfig) = _inteliChartRequestProcessorFactory.GetInstance("SaveDocumentData");

        // Holds the bool outcome of TryParse; docId carries the parsed Guid only when it is true.
        var vendorDocumentUid = Guid.TryParse(sendDocumentDataCallbackDto.VendorDocumentId, out var docId);

        if (!vendorDocumentUid)
        {
            return CommandResult.Failure("VendorDocumentId not found");
        }

        var createPayloadParameters = new SaveDocumentCreatePayloadParameters
        {
            VendorDocumentId = docId
        };

        var httpResults = processor.Send(processorConfig, JsonConvert.SerializeObject(createPayloadParameters));

        // Every non-Success send result gives the same message as an unparseable id, so callers
        // cannot tell the two cases apart.
        if (httpResults.SendResult != SendResponseResultType.Success)
        {
            return CommandResult.Failure("VendorDocumentId not found");
        }

        return CommandResult.Success();
    }

    public CommandResult<IcCallbackEventResponseDto> SendStatement(SendStatementDataCallbackDto sendStatementDto)
    {
        var (processor, processorConfig) = _inteliChartRequestProcessorFactory.GetInstance("SaveStatementData");

        // An unparseable id is logged, and the response carries Success = false together with an
        // error message.
        if (!Guid.TryParse(sendStatementDto.VendorStatementId, out var vendorStatementUid))
        {
            _logger.Error("SendStatementToInteliChart Failed VendorStatementId not Found " + sendStatementDto.VendorStatementId);
            // The DTO is returned where a CommandResult<IcCallbackEventResponseDto> is expected,
            // so it passes through that type's conversion from its value.
            return new IcCallbackEventResponseDto
            {
                Success = false,
                ErrorMessage = "VendorStatementId missing or invalid"
            };
        }

        var createPayloadParameters = new SendStatementDataCreatePayloadParameters
        {
            VendorStatementId = vendorStatementUid
        };

        var httpResults = processor.Send(processorConfig, JsonConvert.SerializeObject(createPayloadParameters));

        if (httpResults.SendResult == SendResponseResultType.Success)
        {
            return new IcCallbackEventResponseDto
            {
                Success = true,
                ErrorMessage = ""
            };
        }

        // A local reject carries its own reason, and any other failure gets a generic message.
        // Unlike the parse failure, this path returns a failed CommandResult with no response DTO.
        var errorMessage = httpResults.IsLocalReject
            ? httpResults.LocalRejectReason
            : "Statement not available";

        _logger.Error($"SendStatementToInteliChart Failed VendorStatementId {vendorStatementUid} {errorMessage}");
        return CommandResult.Failure<IcCallbackEventResponseDto>(errorMessage);
    }
}

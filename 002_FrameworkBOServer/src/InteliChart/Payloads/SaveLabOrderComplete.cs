/*
 * Builds outbound save payloads for lab orders read as ObservationOrder_Approved_OutOfDate_DTO
 * rows. CreatePayloads fetches those rows together with the result-details object (srd), then
 * passes the rows to the inherited MapAndAddPayloads. For each order, MapAndAddPayload adds one
 * PayloadContext that carries a SaveLabOrderCompleteDto. CreateAndAddPayloadFailure instead adds a
 * locally rejected context with no payload. Both paths append to the same srd.PayloadContexts and
 * register the order id as a transacted identifier.
 */
using System;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads;

public class SaveLabOrderComplete : PayloadsBaseWithLoopErrorHandling,
    IInteliChartPayloads
{
    public SaveLabOrderComplete(IAppServerDbContext dbContextProvider,
        IPayloadBaseService payloadBaseService, IInteliChartLogger logger,
        IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider, payloadBaseService, logger,
        inteliChartIcMessageLogger)
    {
    }

    public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
        IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
    {
        // viewObject must be an ObservationOrder_Approved_OutOfDate_DTO, because the as cast
        // leaves x null for any other type and reading VendorLabOrderId then throws.
        var x = viewObject as ObservationOrder_Approved_OutOfDate_DTO;
        PayloadContext payloadContext = new(icProcessorDto)
        {
            MessageObjectId = x.VendorLabOrderId,
            DiagnosticMessage = "Exception creating save DTO",
            Payload = null
        };
        // The identifier is registered under the same "ObservationOrder" key the success path
        // uses, so a rejected order can still be traced by its id.
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ObservationOrder", x.VendorLabOrderId);
        payloadContext.SetLocalRejected("Exception creating save DTO");
        srd.PayloadContexts.Add(payloadContext);
    }

    public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto,
        IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
    {
        var x = viewObject as ObservationOrder_Approved_OutOfDate_DTO;
        // Every id goes out as a string. ScheduleDate passes through the local
        // StandardFormatNoZeroTime, so a missing or sentinel date is sent as null.
        SaveLabOrderCompleteDto saveLabOrderCompleteDto = new()
        {
            VendorModifyUserId = x.VendorModifyUserId.ToString(),
            VendorModifyDate = DateHelper.StandardFormat(x.VendorModifyDate),
            VendorLabOrderId = x.VendorLabOrderId.ToString(),
            VendorEncounterId = x.VendorEncounterId.ToString(),
            Description = x.Description,
            Code = x.Code,
            CodeSystem = x.CodeSystem,
            ScheduleDate = StandardFormatNoZeroTime(x.ScheduleDate),
            VendorPersonId = x.VendorPersonId.ToString()
        };
        PayloadContext payloadContext = new(icProcessorDto)
        {
            MessageObjectId = x.VendorLabOrderId,
            DiagnosticMessage = CreateDiagnosticMessage(x),
            Payload = saveLabOrderCompleteDto
        };
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ObservationOrder", x.VendorLabOrderId);
        srd.PayloadContexts.Add(payloadContext);
    }

    public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
    {
        // The srd returned here is the object every path returns, so a null or empty list yields
        // it with no contexts added.
        var (ol, srd) = GetOutOfDateList<ObservationOrder_Approved_OutOfDate_DTO>(icProcessorDto);
        if (ol is null || ol.Count is 0)
        {
            return srd;
        }

        // null fills the delete-processor argument; none of the overrides in this class read it.
        MapAndAddPayloads(icProcessorDto, null, srd, ol);
        return srd;
    }

    private static string StandardFormatNoZeroTime(DateTime? datetime)
    {
        // Example: null, DateTime.MinValue and DateTime.MaxValue each return null. Any other value
        // is passed to DateHelper with the fixed time string "12:34:56".
        if (datetime is null || datetime.Value == DateTime.MinValue || datetime.Value == DateTime.MaxValue)
        {
            return null;
        }

        return DateHelper.StandardFormatNoZeroTime(datetime.Value, "12:34:56");
    }

    private static string CreateDiagnosticMessage(ObservationOrder_Approved_OutOfDate_DTO labOrder)
    {
        // PatientDM, an extension from the Extensions namespace, supplies the patient part, and
        // its text is joined directly before "Provider(" with nothing added between.
        return
            $"{labOrder.Code} {labOrder.Description} ordered on {labOrder.ScheduleDate}, " +
            $"{labOrder.PatientDM()}" +
            $"Provider({labOrder.ProviderLastName}, {labOrder.ProviderFirstName}), " +
            $"ObservationOrderId({labOrder.VendorLabOrderId})";
    }
}

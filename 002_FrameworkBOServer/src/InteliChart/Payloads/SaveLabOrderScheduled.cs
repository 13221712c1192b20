/*
 * Builds outbound save payloads for lab orders read as ObservationOrder_Scheduled_OutOfDate_DTO
 * rows. CreatePayloads loads the rows and the result-details object (srd), then calls the
 * inherited MapAndAddPayloads. MapAndAddPayload appends one PayloadContext per order, carrying a
 * SaveLabOrderScheduledDto. CreateAndAddPayloadFailure appends a locally rejected context with no
 * payload. Unlike the other lab order payloads, this class formats ScheduleDate inline and writes
 * the patient name itself in its diagnostic text.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads;

public class SaveLabOrderScheduled : PayloadsBaseWithLoopErrorHandling,
    IInteliChartPayloads
{
    public SaveLabOrderScheduled(IAppServerDbContext dbContextProvider,
        IPayloadBaseService payloadBaseService, IInteliChartLogger logger,
        IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider, payloadBaseService, logger,
        inteliChartIcMessageLogger)
    {
    }

    public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
        IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
    {
        // x is null unless viewObject is an ObservationOrder_Scheduled_OutOfDate_DTO, in which
        // case reading VendorLabOrderId throws.
        var x = viewObject as ObservationOrder_Scheduled_OutOfDate_DTO;
        PayloadContext payloadContext = new(icProcessorDto)
        {
            MessageObjectId = x.VendorLabOrderId,
            DiagnosticMessage = "Exception creating save DTO",
            Payload = null
        };
        // The transacted identifier uses the context's MessageName, the "ObservationOrder" key and
        // the order id, the same as on the success path.
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ObservationOrder", x.VendorLabOrderId);
        payloadContext.SetLocalRejected("Exception creating save DTO");
        srd.PayloadContexts.Add(payloadContext);
    }

    public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto,
        IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
    {
        // The cast has the same precondition as the failure path: only
        // ObservationOrder_Scheduled_OutOfDate_DTO values map.
        var x = viewObject as ObservationOrder_Scheduled_OutOfDate_DTO;
        // Unlike SaveLabOrderComplete and SaveLabOrderPending, this sets no VendorModifyUserId.
        // Its ScheduleDate uses the same standard format as VendorModifyDate; no date, MinValue
        // and MaxValue are sent as null.
        SaveLabOrderScheduledDto saveLabOrderScheduledDto = new()
        {
            VendorModifyDate = DateHelper.StandardFormat(x.VendorModifyDate),
            VendorLabOrderId = x.VendorLabOrderId.ToString(),
            VendorEncounterId = x.VendorEncounterId.ToString(),
            Description = x.Description,
            Code = x.Code,
            CodeSystem = x.CodeSystem,
            ScheduleDate = x.ScheduleDate is null || x.ScheduleDate == DateTime.MaxValue ? null : DateHelper.StandardFormat(x.ScheduleDate.Value),
            VendorPersonId = x.VendorPersonId.ToString()
        };
        // The context is keyed by VendorLabOrderId as a number, while the DTO carries the same id
        // as a string.
        PayloadContext payloadContext = new(icProcessorDto)
        {
            MessageObjectId = x.VendorLabOrderId,
            DiagnosticMessage = CreateDiagnosticMessage(x),
            Payload = saveLabOrderScheduledDto
        };
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ObservationOrder", x.VendorLabOrderId);
        srd.PayloadContexts.Add(payloadContext);
    }

    public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
    {
        // If the list is null or empty, srd comes back with no contexts added.
        var (ol, srd) = GetOutOfDateList<ObservationOrder_Scheduled_OutOfDate_DTO>(icProcessorDto);
        if (ol is null || ol.Count is 0)
        {
            return srd;
        }

        // null is passed for the delete processor DTO, which these overrides never read.
        MapAndAddPayloads(icProcessorDto, null, srd, ol);
        return srd;
    }

    /// <summary>
    /// The patient name is read here from PatientLastName and PatientFirstName, not through the
    /// PatientDM extension, which is why this file does not import the Extensions namespace.
    /// </summary>
    private static string CreateDiagnosticMessage(ObservationOrder_Scheduled_OutOfDate_DTO oos)
    {
        // The first two parts each end with CR LF and indentation spaces, so the message spans
        // three lines and ends with a trailing space. ScheduleDate is printed with its default
        // ToString.
        return
            $"{oos.Code} {oos.Description} ordered on {oos.ScheduleDate},\r\n                " +
            $"Patient(Name:{oos.PatientLastName}, {oos.PatientFirstName}),\r\n                " +
            $"Provider({oos.ProviderLastName}, {oos.ProviderFirstName}), " +
            $"ObservationOrderId({oos.VendorLabOrderId}) ";
    }
}

/*
 * Builds save payloads for the calendars that the out-of-date query reports, sending each calendar
 * as an appointment resource. CreatePayloads fetches out-of-date calendar rows through the base
 * GetOutOfDateList and passes them to the inherited MapAndAddPayloads. MapAndAddPayload gathers
 * the calendar's appointment types through the appointment type service and builds a
 * SaveAppointmentResourceDto context. CreateAndAddPayloadFailure instead adds a locally rejected
 * context without a payload. Each context carries a transacted identifier made of the message
 * name, "ListCalendar" and the calendar Uid.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads;

public class SaveAppointmentResource : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads,
    IServiceInstanceWithInstanceId
{
    private readonly IVendorPracticeIdService _vendorPracticeIdService;
    private readonly IAppointmentTypeService _appointmentTypeService;

    public SaveAppointmentResource(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService,
        IInteliChartLogger logger, IAppointmentTypeService appointmentTypeService,
        IVendorPracticeIdService vendorPracticeIdService,
        IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider, payloadBaseService, logger,
        inteliChartIcMessageLogger)
    {
        _vendorPracticeIdService = vendorPracticeIdService;
        _appointmentTypeService = appointmentTypeService;
    }

    #region implemented abstract members of PayloadsBaseWithLoopErrorHandling

    public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
        IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
    {
        // Any row that is not a ListCalendar_OutOfDate_DTO makes calRes null, and the Uid read
        // then throws.
        var calRes = viewObject as ListCalendar_OutOfDate_DTO;
        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = calRes.CalendarUid, DiagnosticMessage = "Exception creating save DTO", Payload = null
        };
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ListCalendar", calRes.CalendarUid);
        payloadContext.SetLocalRejected("Exception creating save DTO");
        srd.PayloadContexts.Add(payloadContext);
    }

    public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto,
        InteliChartSendResultDetails srd, T viewObject)
    {
        var calRes = viewObject as ListCalendar_OutOfDate_DTO;
        // The appointment types are loaded once and used twice: their Uids become VendorReasonIds,
        // and their diagnostic string is appended to DiagnosticMessage.
        var apptTypes = _appointmentTypeService.GetAppointmentTypesForCalendar(calRes.CalendarUid, _dbContextProvider);
        var apptTypeInfos = _appointmentTypeService.GetDiagnosticString(apptTypes);
        var apptTypeUids = _appointmentTypeService.GetAppointmentTypeUids(apptTypes);
        // The location is a one-element array built from the calendar's default service site, the
        // user is its default provider, and IsSchedulable is always true.
        var saveAppointmentResourceDto = new SaveAppointmentResourceDto
        {
            Name = calRes.Name,
            VendorLocationIds = new[] { calRes.DefaultServiceSiteUid.ToString() },
            VendorReasonIds = apptTypeUids,
            IsSchedulable = true,
            VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
            VendorAppointmentResourceId = calRes.CalendarUid.ToString(),
            VendorUserId = calRes.DefaultProviderUid.ToString(),
            VendorModifyDate = DateHelper.StandardFormat(calRes.LastModifiedDate),
        };

        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = calRes.CalendarUid,
            DiagnosticMessage =
                $"Calendar({calRes.ExternalID}) Name({saveAppointmentResourceDto.Name}) IsSchedulable({saveAppointmentResourceDto.IsSchedulable}) {apptTypeInfos}",
            Payload = saveAppointmentResourceDto
        };

        // A calendar with no appointment types is still added to the batch, with its payload and
        // transacted identifier, but it is marked local-rejected.
        if (saveAppointmentResourceDto.VendorReasonIds.Length == 0) //No reasons, so reject
        {
            payloadContext.SetLocalRejected(
                $"{payloadContext.MessageName}: Rejected due to missing VendorReasonIds");
        }

        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ListCalendar", calRes.CalendarUid);
        srd.PayloadContexts.Add(payloadContext);
    }

    public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
    {
        var cardsTuple =
            GetOutOfDateList<ListCalendar_OutOfDate_DTO>(icProcessorDto);
        var outOfDateCollection = cardsTuple.Item1;
        var srd = cardsTuple.Item2;
        // A null list means nothing is out of date; srd returns with Success and no contexts.
        if (outOfDateCollection == null || outOfDateCollection.Count == 0)
        {
            return srd;
        }

        MapAndAddPayloads(icProcessorDto, null, srd, outOfDateCollection);
        return srd;
    }

    #endregion
}

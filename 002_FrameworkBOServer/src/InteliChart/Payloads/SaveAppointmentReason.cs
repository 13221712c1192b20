/*
 * Builds save payloads for the appointment types that the out-of-date query reports, after making
 * sure a fixed "Not Specified" appointment type row exists. CreatePayloads first creates that row
 * if needed. It then fetches out-of-date rows through the base GetOutOfDateList, keyed by this
 * class's type name, and hands them to the inherited MapAndAddPayloads. MapAndAddPayload turns one
 * row into a SaveAppointmentReasonDto context, while CreateAndAddPayloadFailure adds a locally
 * rejected context with no payload. Both tag the context with a transacted identifier made of the
 * message name, "ListAppointmentType" and the appointment type Uid.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads;

public class SaveAppointmentReason : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads,
    IServiceInstanceWithInstanceId
{
    private readonly IVendorPracticeIdService _vendorPracticeIdService;

    public SaveAppointmentReason(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService,
        IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService,
        IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider, payloadBaseService, logger,
        inteliChartIcMessageLogger)
    {
        _vendorPracticeIdService = vendorPracticeIdService;
    }

    #region implemented abstract members of PayloadsBaseWithLoopErrorHandling

    /// <summary>
    /// The as-cast yields null for any other row type, and the property reads below would then
    /// throw. The rejected context still carries the Uid and transacted identifier, so its review
    /// date can be updated even though it has no payload.
    /// </summary>
    public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
        IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
    {
        var appointmentType = viewObject as ListAppointmentType_OutOfDate_DTO;
        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = appointmentType.AppointmentTypeUid,
            DiagnosticMessage = "Exception creating save DTO",
            Payload = null
        };
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ListAppointmentType", appointmentType.AppointmentTypeUid);
        payloadContext.SetLocalRejected("Exception creating save DTO");
        srd.PayloadContexts.Add(payloadContext);
    }

    public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto,
        InteliChartSendResultDetails srd, T viewObject)
    {
        // Description falls back to Name when it is null. IsSchedulable comes from
        // AllowPatientRequest, and the vendor reason id is the Uid as a string.
        var appointmentType = viewObject as ListAppointmentType_OutOfDate_DTO;
        var saveAppointmentResourceDto = new SaveAppointmentReasonDto
        {
            Name = appointmentType.Name, Description = appointmentType.Description ?? appointmentType.Name,
            IsSchedulable = appointmentType.AllowPatientRequest,
            VendorAppointmentReasonId = appointmentType.AppointmentTypeUid.ToString(),
            VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
            VendorModifyDate = DateHelper.StandardFormat(appointmentType.LastModifiedDate),
            IsDeleted = appointmentType.IsDeleted
        };
        // DeleteIcTransacted mirrors IsDeleted, so the delete state travels both in the DTO and on
        // the context.
        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = appointmentType.AppointmentTypeUid,
            DiagnosticMessage =
                $"AppointmentType({appointmentType.ExternalID}) Name({saveAppointmentResourceDto.Name}) IsSchedulable({saveAppointmentResourceDto.IsSchedulable}) IsDeleted({saveAppointmentResourceDto.IsDeleted})",
            Payload = saveAppointmentResourceDto,
            DeleteIcTransacted = appointmentType.IsDeleted
        };
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "ListAppointmentType", appointmentType.AppointmentTypeUid);
        srd.PayloadContexts.Add(payloadContext);
    }

    public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
    {
        // Runs first, so the row exists before the out-of-date query is read.
        AddNotSpecifiedAppointmentType();

        var cardsTuple =
            GetOutOfDateList<ListAppointmentType_OutOfDate_DTO>(icProcessorDto);
        var outOfDateCollection = cardsTuple.Item1;
        var srd = cardsTuple.Item2;
        // GetOutOfDateList returns a null list, not an empty one, when nothing is out of date; srd
        // then goes back with Success and no contexts.
        if (outOfDateCollection == null || outOfDateCollection.Count == 0)
        {
            return srd;
        }

        MapAndAddPayloads(icProcessorDto, null, srd, outOfDateCollection);
        return srd;
    }

    #endregion

    public static readonly string NotSpecifiedAppointmentTypeName = "Not Specified";
    public static readonly Guid NotSpecifiedAppointmentTypeUid = new("DC6AB6C3-A998-4DBC-952C-8D349DD2BCE7");

    /// <summary>
    /// An existing row with this Uid is left untouched, even if its name or Inactive flag differ.
    /// Otherwise the row is created inactive with the fixed name and saved at once in its own
    /// context.
    /// </summary>
    public void AddNotSpecifiedAppointmentType()
    {
        using var oc = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
        var notSpecifiedAppointmentType =
            oc.GetObjectFromTable<ListAppointmentType>(NotSpecifiedAppointmentTypeUid);
        if (notSpecifiedAppointmentType != null)
        {
            return;
        }

        var newNotSpecifiedAppointmentType = oc.CreateObject<ListAppointmentType>(NotSpecifiedAppointmentTypeUid);
        newNotSpecifiedAppointmentType.Name = NotSpecifiedAppointmentTypeName;
        newNotSpecifiedAppointmentType.Inactive = true;
        oc.SaveChanges();
    }

    private static string CreateDiagnosticMessage(ListAppointmentType_OutOfDate_DTO appointmentType)
    {
        return
            $"AppointmentType({appointmentType.ExternalID}) Name({appointmentType.Name}) IsSchedulable({appointmentType.AllowPatientRequest})";
    }
}

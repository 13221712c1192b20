/*
 * Turns out-of-date service-site rows into save-location messages for InteliChart, one
 * PayloadContext per row, all collected into a shared InteliChartSendResultDetails. CreatePayloads
 * fetches the rows through the inherited GetOutOfDateList and passes them to the inherited
 * MapAndAddPayloads. MapAndAddPayload builds the SaveLocationDto for one row, and
 * CreateAndAddPayloadFailure adds a locally rejected context with no payload for one row. Both
 * per-row methods key the transacted identifier on the site's uid and fall back to the deleted uid
 * when it is missing.
 */
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.Payloads;

public class SaveLocation : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
{
    /// <summary>
    /// Supplies the VendorPracticeId stamped on each mapped payload.
    /// </summary>
    private readonly IVendorPracticeIdService _vendorPracticeIdService;

    public SaveLocation(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService,
        IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService,
        IInteliChartIcMessageLogger inteliChartIcMessageLogger)
        : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
    {
        _vendorPracticeIdService = vendorPracticeIdService;
    }

    public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
        IcDeleteProcessorDto icDeleteProcessorDto,
        InteliChartSendResultDetails srd,
        T viewObject)
    {
        // The as cast gives null when T is not ListServiceSite_OutOfDate_DTO, and the ! only
        // silences the compiler, so the next member access then throws NullReferenceException.
        var location = viewObject as ListServiceSite_OutOfDate_DTO;

        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = location!.ServiceSiteUid,
            DiagnosticMessage = "Exception creating save DTO",
            Payload = null
        };
        // The identifier is ServiceSiteUid, else DELETED_ServiceSiteUid; if both are null, .Value
        // throws InvalidOperationException inside this failure path.
        payloadContext.AddTransactedIdentifier(payloadContext.MessageName,
            "ListServiceSite",
            location.ServiceSiteUid ?? location.DELETED_ServiceSiteUid!.Value
        );
        payloadContext.SetLocalRejected("Exception creating save DTO");
        srd.PayloadContexts.Add(payloadContext);
    }

    public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto,
        IcDeleteProcessorDto icDeleteProcessorDto,
        InteliChartSendResultDetails srd,
        T viewObject)
    {
        var location = viewObject as ListServiceSite_OutOfDate_DTO;

        // A null modifier falls back to SystemGuid.InteliChartMissingUser, so VendorModifyUserId
        // is never null.
        var lastModifiedByUid = location!.LastModifiedByUid?.ToString() ??
                                SystemGuid.InteliChartMissingUser.ToString();
        // This is the same fallback as the failure path. A deleted row whose ServiceSiteUid is
        // null still gets a vendor location id and a transacted identifier, while MessageObjectId
        // below stays null.
        var locationUid = location.ServiceSiteUid ?? location.DELETED_ServiceSiteUid!.Value;

        // Email2 is used only when Email1 is null; an empty Email1 is kept as it is.
        var payload = new SaveLocationDto
        {
            IsDeleted = location.IsDeleted,
            LocationName = location.Name,
            Address = AddressCreator.CreateAddress(location.Address,
                location.Email1 ?? location.Email2,
                location.GetPhoneOffice(),
                location.GetPhoneFax()
            ),
            VendorLocationId = locationUid.ToString(),
            VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
            VendorModifyDate = DateHelper.StandardFormat(location.LastModifiedDate),
            VendorModifyUserId = lastModifiedByUid
        };

        var payloadContext = new PayloadContext(icProcessorDto)
        {
            MessageObjectId = location.ServiceSiteUid,
            DiagnosticMessage = CreateDiagnosticMessage(location),
            Payload = payload
        };

        // A rejected context is still added and its identifier still recorded; it is only marked
        // as locally rejected.
        if (string.IsNullOrWhiteSpace(payload.LocationName))
        {
            // IC requires LocationName
            payloadContext.SetLocalRejected($"{payloadContext.MessageName}: Missing LocationName.");
        }

        payloadContext.AddTransactedIdentifier(payloadContext.MessageName,
            "ListServiceSite",
            locationUid
        );
        srd.PayloadContexts.Add(payloadContext);
    }

    public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
    {
        var (outOfDateList, srd) = GetOutOfDateList<ListServiceSite_OutOfDate_DTO>(icProcessorDto);

        // With nothing out of date, srd is returned as GetOutOfDateList gave it, and no contexts
        // are added here.
        if (outOfDateList == null || outOfDateList.Count == 0)
        {
            return srd;
        }

        MapAndAddPayloads(icProcessorDto,
            null,
            srd,
            outOfDateList
        );
        return srd;
    }

    private static string CreateDiagnosticMessage(ListServiceSite_OutOfDate_DTO location)
    {
        return $"ServiceSite({location.ExternalID}) Name({location.Name})";
    }
}

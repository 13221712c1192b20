/*
 * Converts polled generic appointment requests into internal secure messages and stores them.
 * ProcessSuccessPollResult opens one object context for the whole batch and builds an IcMessageDto
 * for each appointment through ConvertAppointmentRequestToIcMessageDto. That method validates the
 * service site, patient and optional calendar, picks the recipient users from a routing request
 * built from those records, and assembles an HTML body from looked-up names. ProcessUpdate then
 * saves each built message, or rejects its pending changes on failure. Requests that fail
 * conversion are logged and skipped. The constructor does not assign SendOnce.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using System;
using System.Linq;
using System.Net;
using System.Text;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Intelichart;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using Neo.Core;
using Neo.Extensions;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollGenericAppointmentRequests : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IGenericAppointmentRequestsUpdate _genericAppointmentRequestsUpdate;
        /// <summary>
        /// Supplies the recipient users for each built message, read through
        /// GetVendorUserListFromRequest.
        /// </summary>
        private readonly IIcMessageRoutingService _icMessageRoutingService;

        public PollGenericAppointmentRequests(IAppServerDbContext dbContextProvider, IInteliChartLogger logger,
            IGenericAppointmentRequestsUpdate genericAppointmentRequestsUpdate,
            IIcMessageRoutingService icMessageRoutingService) : base(dbContextProvider, logger, null)
        {
            _genericAppointmentRequestsUpdate = genericAppointmentRequestsUpdate;
            _icMessageRoutingService = icMessageRoutingService;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var restDtoResult =
                    ConvertToDto<PollGenericAppointmentRequestsDto>(payloadContext.RawReturn);
                if (restDtoResult.Success)
                {
                    // One context is shared by the whole batch; a request whose update fails has
                    // its pending changes dropped, so a later SaveChanges does not write them.
                    using var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());

                    // Appointments are converted and saved one at a time. A conversion failure
                    // logs that appointment's id and the loop carries on with the next one.
                    foreach (var appointment in restDtoResult.Appointments)
                    {
                        var convertAppointmentRequestToIcMessageDto =
                            ConvertAppointmentRequestToIcMessageDto(objectContext, appointment);

                        if (convertAppointmentRequestToIcMessageDto.IsSuccess)
                        {
                            ProcessUpdate(objectContext,payloadContext, convertAppointmentRequestToIcMessageDto.Result);
                        }
                        else
                        {
                            Logger.Instance().Error(InstanceId + " Error creating message with $" +
                                                    appointment.Id.EncryptedValue + " with error: " +
                                                    convertAppointmentRequestToIcMessageDto.GetErrorDescription());
                        }
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, restDtoResult.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                // All exceptions are logged and swallowed. One thrown mid-batch ends the loop, but
                // appointments already processed stay saved, because each successful update calls
                // SaveChanges on its own.
                Logger.Instance().Error(InstanceId + " ProcessSuccessPollErrorResult Error", ex);
            }
        }

        /// <summary>
        /// Called once per converted appointment with the batch's shared context; it never disposes
        /// that context itself.
        /// </summary>
        public void ProcessUpdate(ObjectContext objectContext, PayloadContext payloadContext, IcMessageDto message)
        {
            var result = _genericAppointmentRequestsUpdate.Update(objectContext, payloadContext, message);

            if (result.IsFailure)
            {
                objectContext.RejectChanges();
                Logger.Instance().Error(InstanceId + " Error processing update $" + message?.Id?.EncryptedValue);
                return;
            }

            // A failed update returns before SaveChanges, with its pending changes rejected.
            objectContext.SaveChanges();
        }

        /// <summary>
        /// Validation runs first because both the routing request and the body dereference the
        /// validated ServiceSite and Patient, which validation guarantees are not null. Calendar
        /// may still be null.
        /// </summary>
        public CommandResult<IcMessageDto> ConvertAppointmentRequestToIcMessageDto(Neo.Core.ObjectContext objectContext,
            GenericAppointmentRequest request)
        {
            var validationResult = ValidateGenericAppointmentRequest(objectContext, request);
            if (validationResult.IsFailure)
            {
                return CommandResult.Failure<IcMessageDto>(validationResult.GetErrorDescription());
            }

            // CalendarId and ProviderId are null when the request named no usable calendar.
            // ServiceSiteId and PatientId are filled from the validated records.
            var routingRequest = new IcMessageRoutingRequest
            {
                CalendarId = validationResult.Result.Calendar?.CalendarUid,
                ProviderId = validationResult.Result.Calendar?.DefaultProviderUid,
                ServiceSiteId = validationResult.Result.ServiceSite.ServiceSiteUid,
                PatientId = validationResult.Result.Patient.PersonUid,
                MessageSubTypeId = GetMessageSubTypeId(),
            };

            var createBodyFromRequest = CreateBodyFromRequest(objectContext, request, validationResult.Result);
            if (createBodyFromRequest.IsFailure)
            {
                return CommandResult.Failure<IcMessageDto>(createBodyFromRequest.GetErrorDescription());
            }

            // FromVendorPersonId is the person the appointment is for, while FromSenderName is
            // looked up from the requester id, so the two can refer to different people.
            return new IcMessageDto
            {
                // new message is being created
                Id = new IcMessageIdDto {EncryptedValue = null},
                Subject = "Patient Portal Appointment Request",
                Body = createBodyFromRequest.Result,
                CreateDate = request.RequestDate,
                PracticeOfInterestVendorId = request.VendorPracticeId,
                ToVendorUserList = GetVendorUserListFromRequest(objectContext, routingRequest),
                FromVendorPersonId = request.VendorAppointmentForPersonId,
                IsOnlyViewableByPatient = false,
                FromSenderName = GetSenderName(objectContext, request.VendorRequesterPersonId)
            };
        }

        /// <summary>
        /// Builds one HTML line per field, each ending in &lt;br/&gt;. Every looked-up or
        /// request-supplied value is HtmlEncoded, so characters such as &lt; or &amp; in names
        /// cannot alter the markup. HtmlEncode of a null value gives null, which interpolates as
        /// empty text, so a missing calendar or provider leaves that line with only its label.
        /// </summary>
        private static CommandResult<string> CreateBodyFromRequest(Neo.Core.ObjectContext objectContext,
            GenericAppointmentRequest request, AppointmentRequestValdiationResult validationResult)
        {
            var sb = new StringBuilder();

            sb.Append($"Patient Portal Appointment Request<br/>");
            // RequestDate is shown in server local time as a two-digit month and day, a four-digit
            // year and a 12-hour clock with AM/PM.
            sb.Append($"Requested on: {request.RequestDate.ToLocalTime():MM/dd/yyyy hh:mm tt}<br/>");
            sb.Append($"Requested for: {WebUtility.HtmlEncode(validationResult.Patient.Person.Name)}<br/>");
            sb.Append($"Practice Name: {WebUtility.HtmlEncode(GetPracticeName(objectContext, request))}<br/>");
            sb.Append($"Service Site: {WebUtility.HtmlEncode(validationResult.ServiceSite.Name)}<br/>");
            sb.Append($"Calendar: {WebUtility.HtmlEncode(validationResult.Calendar?.Name)}<br/>");
            sb.Append($"Provider: {WebUtility.HtmlEncode(validationResult.Calendar?.DefaultProvider?.Person.Name)}<br/>");
            sb.Append($"Appointment Type: {WebUtility.HtmlEncode(GetAppointmentType(objectContext, request))}<br/>");
            sb.Append($"Patient Insurance: {WebUtility.HtmlEncode(GetPatientInsuranceName(objectContext, request))}<br/>");
            sb.Append($"Details: {WebUtility.HtmlEncode(request.Details)}<br/>");
            sb.Append($"Requested Appointment Slots<br/>");
            // Each requested slot becomes its own line. Newlines inside a slot are turned into ",
            // " before encoding, so a slot sent as "Monday\nMorning" shows as "Monday, Morning".
            foreach (var slot in request.RequestedAppointmentSlots)
            {
                sb.Append($"{WebUtility.HtmlEncode(slot.Replace("\n", ", "))}<br/>");
            }

            return sb.ToString();
        }


        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: service site id parse,
        /// service site lookup, then patient id parse. The calendar is looked up even if the
        /// patient later turns out to be missing, and only the patient check decides the final
        /// result. A malformed id and a missing record give the same error text.
        /// </summary>
        private static CommandResult<AppointmentRequestValdiationResult> ValidateGenericAppointmentRequest(
            Neo.Core.ObjectContext objectContext,
            GenericAppointmentRequest request)
        {
            if (!Guid.TryParse(request.VendorLocationId, out var vendorServiceSiteId))
            {
                return CommandResult.Failure<AppointmentRequestValdiationResult>("Service Site Not Found");
            }

            var serviceSite =ObjectContextExtensions.GetObject<ListServiceSite>(objectContext, vendorServiceSiteId);
            if (serviceSite == null)
            {
                return CommandResult.Failure<AppointmentRequestValdiationResult>("Service Site Not Found");
            }

            if (!Guid.TryParse(request.VendorAppointmentForPersonId, out var vendorAppointmentForPersonId))
            {
                return CommandResult.Failure<AppointmentRequestValdiationResult>("Patient Not Found");
            }

            var patient = ObjectContextExtensions.GetObject<Patient>(objectContext, vendorAppointmentForPersonId);

            // The calendar is optional: an unparsable id or a missing record gives null without
            // failing validation.
            var calendar = GetCalendar(objectContext, request);

            return patient != null
                ? CommandResult.Success(
                    new AppointmentRequestValdiationResult {Patient = patient, ServiceSite = serviceSite, Calendar = calendar})
                : CommandResult.Failure<AppointmentRequestValdiationResult>("Patient Not Found");
        }

        /// <summary>
        /// A blank practice id gives "Practice Name Not Selected". An unparsable id and an unknown
        /// practice both give "Practice Name Not Found".
        /// </summary>
        private static string GetPracticeName(Neo.Core.ObjectContext objectContext, GenericAppointmentRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.VendorPracticeId))
            {
                return "Practice Name Not Selected";
            }

            if (!Guid.TryParse(request.VendorPracticeId, out var vendorPracticeId))
            {
                return "Practice Name Not Found";
            }
            var practice = ObjectContextExtensions.GetObject<PracticeSettings>(objectContext, vendorPracticeId);
            if (practice == null)
            {
                return "Practice Name Not Found";
            }

            return practice.Name;
        }

        /// <summary>
        /// Insurance is optional: a blank id gives an empty string, so the body line shows no
        /// value. An unparsable id and a missing plan give different texts, "Insurance Not Found"
        /// and "Insurance Plan Not Found".
        /// </summary>
        private static string GetPatientInsuranceName(Neo.Core.ObjectContext objectContext,
            GenericAppointmentRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.VendorInsurancePolicyId))
            {
                return "";
            }

            if (!Guid.TryParse(request.VendorInsurancePolicyId, out var vendorInsurancePolicyId))
            {
                return "Insurance Not Found";
            }
            var insurance = ObjectContextExtensions.GetObject<PersonInsurancePlan>(objectContext, vendorInsurancePolicyId);
            if (insurance == null)
            {
                return "Insurance Plan Not Found";
            }

            return insurance.InsurancePlanName;
        }

        /// <summary>
        /// A blank id gives empty text, so the body line shows no value. An unparsable id and an
        /// unknown type both give "Appointment Type Not Found".
        /// </summary>
        private static string GetAppointmentType(Neo.Core.ObjectContext objectContext,
            GenericAppointmentRequest request)
        {
            if (string.IsNullOrWhiteSpace(request.VendorAppointmentReasonId))
            {
                return "";
            }

            if (!Guid.TryParse(request.VendorAppointmentReasonId, out var vendorAppointmentReasonId))
            {
                return "Appointment Type Not Found";
            }
            var type = ObjectContextExtensions.GetObject<ListAppointmentType>(objectContext, vendorAppointmentReasonId);
            if (type == null)
            {
                return "Appointment Type Not Found";
            }

            return type.Name;
        }

        /// <summary>
        /// Guid.TryParse fails for null, empty or malformed ids, so each of these yields null here
        /// rather than an exception.
        /// </summary>
        private static ListCalendar GetCalendar(Neo.Core.ObjectContext objectContext,
            GenericAppointmentRequest request)
        {
            if (!Guid.TryParse(request.VendorAppointmentResourceId, out var vendorAppointmentResourceId))
            {
                return null;
            }

            var calendar = ObjectContextExtensions.GetObject<ListCalendar>(objectContext, vendorAppointmentResourceId);

            return calendar;
        }

        /// <summary>
        /// Recipients from the routing service are reduced to their ids as strings, in the order
        /// returned, to fill ToVendorUserList.
        /// </summary>
        private string[] GetVendorUserListFromRequest(Neo.Core.ObjectContext objectContext,
            IcMessageRoutingRequest request)
        {
            return _icMessageRoutingService.GetMessageRoutingRecipients(objectContext, request).Recipients
                .Select(x => { return x.Id.ToString(); })
                .ToArray();
        }

        /// <summary>
        /// Returns "Sender name not found" both when the requester id is not a GUID and when no
        /// person exists for it.
        /// </summary>
        private static string GetSenderName(Neo.Core.ObjectContext objectContext, string vendorRequesterPersonId)
        {
            if (!Guid.TryParse(vendorRequesterPersonId, out var vendorRequesterGuid))
            {
                return "Sender name not found";
            }

            return ObjectContextExtensions.GetObject<Person>(objectContext, vendorRequesterGuid)?.Name
                   ?? "Sender name not found";
        }

        /// <summary>
        /// Fixed subtype for every generic appointment message, placed in the routing request.
        /// </summary>
        private static Guid GetMessageSubTypeId()
        {
            return SystemGuid.PremiumPortalGenericAppointmentMessageSubType;
        }
    }
}

/*
 * Books a patient appointment after checking that the person, location, appointment type and
 * calendar named in the request exist as active records and that the requested time is open. Each
 * outcome is returned inside CommandResult.Success, and AppointmentRequestResultId carries the
 * real result: 1 scheduled, 2 not scheduled, 4 invalid request. Validation and creation share one
 * audited object context, and SaveChanges persists the new appointment.
 */
using System;
using AppService.Core.Models.DravaTo;
using AppService.Core.Models.InteliChart;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using AppService.Frameworks.Validation;
using Neo.Extensions;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class ScheduleAppointmentService : IScheduleAppointmentService
    {
        /// <summary>
        /// Values placed in AppointmentRequestResultId of the response.
        /// </summary>
        public const int AppointmentScheduled = 1;
        public const int AppointmentNotScheduled = 2;
        public const int AppointmentNotScheduledDueToErrors = 4;

        private readonly IAppServerDbContext dbContextProvider;
        private readonly IFindAppointmentSlotsService findAppointmentSlotsService;

        public ScheduleAppointmentService(IAppServerDbContext dbContextProvider, IFindAppointmentSlotsService findAppointmentSlotsService)
        {
            this.dbContextProvider = dbContextProvider;
            this.findAppointmentSlotsService = findAppointmentSlotsService;
        }

        public CommandResult<IcScheduleAppointmentResponseDto> ScheduleAppointment(IcScheduleAppointmentRequestDto scheduleAptRequestDto)
        {
            var auditInfo = "Schedule Appointment";
            using (var objectContext = dbContextProvider.GetDefaultObjectContext("ScheduleAppointmentService.ScheduleAppointment").AuditDescription(auditInfo))
            {
                // Validate request
                if (!ValidRequestDto(objectContext, scheduleAptRequestDto, out string reason))
                {
                    return CommandResult.Success(new IcScheduleAppointmentResponseDto()
                    {
                        ErrorMessage = "Invalid Argument scheduleLiveAptRequestDto: " + reason,
                        AppointmentRequestResultId = AppointmentNotScheduledDueToErrors
                    });
                }

                return CommandResult.Success(CreateAppointment(objectContext, scheduleAptRequestDto));
            }
        }

        /// <summary>
        /// Expects a request that has passed ValidRequestDto, so the date and ids used here are
        /// known to parse. An unavailable slot or a failed availability check gives
        /// AppointmentNotScheduled with no message. Otherwise the appointment is created with a
        /// fresh uid, Details replaces Reason only when non-empty, and the response returns that
        /// uid.
        /// </summary>
        private IcScheduleAppointmentResponseDto CreateAppointment
        (ObjectContext objectContext, IcScheduleAppointmentRequestDto scheduleAptRequestDto)
        {
            // Availability is judged by time of day within a one-day search for the requested
            // resource and location.
            var apptSlotTest = findAppointmentSlotsService.AppointmentSlotAvailable(scheduleAptRequestDto);
            if (!apptSlotTest.IsSuccess || !apptSlotTest.Result)
            {
                return new IcScheduleAppointmentResponseDto()
                {
                    AppointmentRequestResultId = AppointmentNotScheduled
                };
            }

            var aptStartDate = DateTime.Parse(scheduleAptRequestDto.StartDate);
            var apt = Appointment.CreateAppointment(
                objectContext,
                Guid.NewGuid(),
                new Guid(scheduleAptRequestDto.VendorAppointmentResourceId), // Calendar uid
                new Guid(scheduleAptRequestDto.VendorAppointmentForPersonId), // Person uid
                aptStartDate,
                new Guid(scheduleAptRequestDto.VendorAppointmentReasonId), // Appointment type uid
                AppointmentBase.ScheduleTypes.Created
            );
            if (!string.IsNullOrEmpty(scheduleAptRequestDto.Details))
            {
                apt.Reason = scheduleAptRequestDto.Details;
            }
            // Nothing is persisted until this call. The returned appointment uid was generated
            // before the save.
            objectContext.SaveChanges();
            return new IcScheduleAppointmentResponseDto()
            {
                VendorPersonId = scheduleAptRequestDto.VendorAppointmentForPersonId,
                VendorAppointmentId = apt.AppointmentUid.ToString(),
                AppointmentRequestResultId = AppointmentScheduled
            };
        }

        /// <summary>
        /// Short-circuit &amp;&amp; keeps reason from the first failing check, in the order
        /// patient, location, type, calendar, date. For a null request, the ?. operators pass null
        /// ids, so the patient check fails first and StartDate is never read.
        /// </summary>
        private static bool ValidRequestDto(ObjectContext objectContext, IcScheduleAppointmentRequestDto scheduleLiveAptRequestDto, out string reason)
        {
            return PatientExists(objectContext, scheduleLiveAptRequestDto?.VendorAppointmentForPersonId, out reason)
                && ServiceSiteExists(objectContext, scheduleLiveAptRequestDto?.VendorLocationId, out reason)
                && AppointmentTypeExists(objectContext, scheduleLiveAptRequestDto?.VendorAppointmentReasonId, out reason)
                && ProviderCalendarExists(objectContext, scheduleLiveAptRequestDto?.VendorAppointmentResourceId, out reason)
                && ParsableDateTime(scheduleLiveAptRequestDto.StartDate, out reason);
        }

        /// <summary>
        /// An id that is not a Guid skips the query and counts as missing. The person must also be
        /// active (Inactive = 0). An empty reason is how success is signalled.
        /// </summary>
        private static bool PatientExists(ObjectContext objectContext, string patientUid, out string reason)
        {
            Guid guid;
            Patient patient = Guid.TryParse(patientUid, out guid) ?
                new PatientFactory(objectContext).FindFirst("PersonUid = {0} and Inactive = 0", guid) :
                null;

            reason = (patient != null) ? "" : BuildMessage("Patient Doesn't Exist - patientUid:", patientUid);

            return (reason == "");
        }

        private static bool ServiceSiteExists(ObjectContext objectContext, string serviceSiteUid, out string reason)
        {
            Guid guid;
            ListServiceSite serviceSite = Guid.TryParse(serviceSiteUid, out guid) ?
                new ListServiceSiteFactory(objectContext).FindFirst("ServiceSiteUid = {0} and Inactive = 0", guid) :
                null;

            reason = (serviceSite != null) ? "" : BuildMessage("Location Doesn't Exist - serviceSiteUid:", serviceSiteUid);

            return (reason == "");
        }

        private static bool AppointmentTypeExists(ObjectContext objectContext, string appointmentTypeUid, out string reason)
        {
            Guid guid;
            // Appointment types must also allow patient requests, not just exist and be active.
            ListAppointmentType appointmentType = Guid.TryParse(appointmentTypeUid, out guid) ?
                new ListAppointmentTypeFactory(objectContext).FindFirst("AppointmentTypeUid = {0} and Inactive = 0 and AllowPatientRequest = 1", guid) :
                null;

            reason = (appointmentType != null) ? "" : BuildMessage("Appointment Type Doesn't Exist - appointmentTypeUid:", appointmentTypeUid);

            return (reason == "");
        }

        private static bool ProviderCalendarExists(ObjectContext objectContext, string calendarUid, out string reason)
        {
            Guid guid;
            // Calendars have the same extra condition: active and AllowPatientRequest = 1.
            ListCalendar calendar = Guid.TryParse(calendarUid, out guid) ?
                new ListCalendarFactory(objectContext).FindFirst("CalendarUid = {0} and Inactive = 0 and AllowPatientRequest = 1", guid) :
                null;

            reason = (calendar != null) ? "" : BuildMessage("Provider Resource Doesn't Exist - calendarUid:", calendarUid);

            return (reason == "");
        }

        /// <summary>
        /// Uses the same DateTime.TryParse rules as the later DateTime.Parse in CreateAppointment,
        /// so a value that passes here parses there.
        /// </summary>
        private static bool ParsableDateTime(string dateStr, out string reason)
        {
            DateTime dateTime;
            reason = DateTime.TryParse(dateStr, out dateTime) ? "" : BuildMessage("Failed To Parse Date String - dateStr:", dateStr);

            return (reason == "");
        }

        /// <summary>
        /// Example: a null value for the date check gives "Failed To Parse Date String - dateStr:
        /// Null or Empty".
        /// </summary>
        private static string BuildMessage(string msgFront, string msgBack)
        {
            var safeMsgBack = string.IsNullOrEmpty(msgBack) ? "Null or Empty" : msgBack;
            return $"{msgFront} {safeMsgBack}";
        }
    }
}

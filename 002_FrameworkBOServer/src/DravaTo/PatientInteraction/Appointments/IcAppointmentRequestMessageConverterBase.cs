/*
 * Turns vendor-side ids from an appointment request into readable text for a message body, and
 * works out who the message is routed to. Each string-id lookup parses the id as a Guid, loads the
 * record through the ObjectContext and returns its name. It returns fixed placeholder text when
 * the id is blank, unparsable or matches no record. Patient, service site, calendar and provider
 * are cached in a shared MessageConversionDbParameters, so each is loaded once per conversion.
 * GetVendorUserListFromRequest reads only that cache, so the name lookups must run first for
 * routing to use them.
 */
using System;
using System.Linq;
using cyviRix.Framework.Extensions;
using cyviRix.FrameworkBO.DravaTo.Messages;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Messages;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Extensions;

namespace FrameworkBO.Server.InteliChart.PatientInteraction.Appointments
{
    /// <summary>
    /// Shared helpers for appointment request converters. One MessageConversionDbParameters should
    /// serve a single conversion, because the records it caches belong to that one request.
    /// </summary>
    public abstract class IcAppointmentRequestMessageConverterBase
    {
        /// <summary>
        /// Per-conversion cache. The caller must set ObjectContext; the four records start null and
        /// are filled by the lookups below.
        /// </summary>
        protected class MessageConversionDbParameters
        {
            public ObjectContext ObjectContext { get; set; }
            public ListServiceSite ServiceSite { get; set; }
            public Patient Patient { get; set; }
            public Provider Provider { get; set; }
            public ListCalendar Calendar { get; set; }
            
        }
        
        private readonly IcMessageRoutingService _icMessageRoutingService;
        protected IcAppointmentRequestMessageConverterBase(IcMessageRoutingService icMessageRoutingService)
        {
            _icMessageRoutingService = icMessageRoutingService;
        }
        
        /// <summary>
        /// Null and DateTime.MinValue both mean nothing was chosen. Otherwise the value goes
        /// through ToLocalTime and is printed as month, day, four-digit year and 12-hour time with
        /// AM/PM.
        /// </summary>
        protected string GetRequestedDate(DateTime? requestedDateTime)
        {
            if (requestedDateTime == null || requestedDateTime == DateTime.MinValue) return "Not Selected";

            return requestedDateTime.Value.ToLocalTime().ToString("M/d/yyyy h:mm:ss tt");
        }

        /// <summary>
        /// A cached patient returns only FullName, without the ExternalID suffix that a fresh
        /// lookup adds. A found patient is stored in the cache for later routing.
        /// </summary>
        protected string GetRequestedPatient(MessageConversionDbParameters dbParameters, string vendorAppointmentForPersonId)
        {
            if (dbParameters.Patient != null)
                return dbParameters.Patient.Person.FullName;

            if (string.IsNullOrWhiteSpace(vendorAppointmentForPersonId))
                return "Patient Not Selected";

            if (!Guid.TryParse(vendorAppointmentForPersonId, out var id))
                return "Patient Not Found";

            dbParameters.Patient = dbParameters.ObjectContext.GetObject<Patient>(id);
            if (dbParameters.Patient == null)
                return "Patient Not Found";

            // Only a null ExternalID drops the suffix; an empty one still gets it.
            return dbParameters.Patient.ExternalID == null 
                ? dbParameters.Patient.Person.FullName 
                : $"{dbParameters.Patient.Person.FullName} (ExternalID: {dbParameters.Patient.ExternalID})";
        }

        /// <summary>
        /// The cached provider is used only when a calendar is also cached. Otherwise GetCalendar
        /// runs, which keeps a provider that is already set and fills an empty one from the
        /// calendar's DefaultProvider.
        /// </summary>
        protected string GetProviderName(MessageConversionDbParameters dbParameters, string vendorAppointmentResourceId)
        {
            if (dbParameters.Calendar != null && dbParameters.Provider != null)
                return dbParameters.Provider.Person.Name;

            GetCalendar(dbParameters, vendorAppointmentResourceId);
            return dbParameters.Provider != null 
                ? dbParameters.Provider.Person.Name 
                : "Default Provider for Calendar not found";
        }

        /// <summary>
        /// Follows the patient lookup pattern: the cached name comes first, then blank, unparsable
        /// or missing ids map to placeholder text. A found site is cached.
        /// </summary>
        protected string GetServiceSiteName(MessageConversionDbParameters dbParameters, string vendorLocationId)
        {
            if (dbParameters.ServiceSite != null)
                return dbParameters.ServiceSite.Name;

            if (string.IsNullOrWhiteSpace(vendorLocationId))
                return "Service Site Not Selected";

            if (!Guid.TryParse(vendorLocationId, out var id))
                return "Service Site Not Found";

            dbParameters.ServiceSite = dbParameters.ObjectContext.GetObject<ListServiceSite>(id);
            if (dbParameters.ServiceSite == null)
                return "Service Site Not Found";

            return dbParameters.ServiceSite.Name;
        }

        /// <summary>
        /// Not cached: the practice is loaded on every call, and only its name leaves the method.
        /// </summary>
        protected string GetPracticeName(ObjectContext objectContext, string vendorPracticeId)
        {
            if (string.IsNullOrWhiteSpace(vendorPracticeId))
                return "Practice Name Not Selected";
            
            if (!Guid.TryParse(vendorPracticeId, out var id))
                return "Practice Name Not Found";

            var practice = objectContext.GetObject<PracticeSettings>(id);
            if (practice == null)
                return "Practice Name Not Found";

            return practice.Name;
        }

        /// <summary>
        /// An unparsable id reports "Insurance Not Found", while a parsable id with no record
        /// reports "Insurance Plan Not Found".
        /// </summary>
        protected string GetPatientInsuranceName(ObjectContext objectContext, string vendorInsurancePolicyId)
        {
            if(string.IsNullOrWhiteSpace(vendorInsurancePolicyId))
                return "Insurance Not Selected";
            if (!Guid.TryParse(vendorInsurancePolicyId, out var id))
                return "Insurance Not Found";

            var policy = objectContext.GetObject<PersonInsurancePlan>(id);
            if (policy == null)
                return "Insurance Plan Not Found";

            return policy.InsurancePlanName;
        }

        protected string GetAppointmentType(ObjectContext objectContext, string vendorAppointmentReasonId)
        {
            if (string.IsNullOrWhiteSpace(vendorAppointmentReasonId))
                return "Appointment Type Not Selected";

            if (!Guid.TryParse(vendorAppointmentReasonId, out var id))
                return "Appointment Type Not Found";

            var appointmentType = objectContext.GetObject<ListAppointmentType>(id);
            if (appointmentType == null)
                return "Appointment Type Not Found";

            return appointmentType.Name;
        }

        /// <summary>
        /// Uses the same not-selected rule as GetRequestedDate, but formats through
        /// FormatAsLocalTime.
        /// </summary>
        protected string GetRequestedAppointmentTime(DateTime? requestedAppointmentTime)
        {
            if (requestedAppointmentTime == null || requestedAppointmentTime == DateTime.MinValue) return "Not Selected";

            return requestedAppointmentTime.Value.FormatAsLocalTime("M/d/yyyy h:mm:ss tt");
        }

        /// <summary>
        /// GetCalendar's own placeholders pass through unchanged. Only a null name, which comes
        /// from a parsable id with no stored calendar, becomes "Calendar Not Found" here.
        /// </summary>
        protected string GetCalendarName(MessageConversionDbParameters dbParameters, string vendorAppointmentResourceId)
        {
            if (dbParameters.Calendar != null)
                return dbParameters.Calendar.Name;

            var calenderName = GetCalendar(dbParameters, vendorAppointmentResourceId);
            return String.IsNullOrWhiteSpace(calenderName) 
                ? "Calendar Not Found" 
                : calenderName;
        }

        /// <summary>
        /// Builds the routing request from whatever the cache holds at call time. A missing patient
        /// becomes Guid.Empty while the other ids stay null, and each recipient id is returned as a
        /// string.
        /// </summary>
        protected string[] GetVendorUserListFromRequest(MessageConversionDbParameters dbParameters, Guid messageSubTypeId)
        {
            var messageRoutingRequest = new IcMessageRoutingRequest
            {
                CalendarId = dbParameters.Calendar?.CalendarUid,
                ProviderId = dbParameters.Provider?.PersonUid,
                ServiceSiteId = dbParameters.ServiceSite?.ServiceSiteUid,
                PatientId = dbParameters.Patient?.PersonUid ?? Guid.Empty,
                MessageSubTypeId = messageSubTypeId
            };
            
            return _icMessageRoutingService
                .GetMessageRoutingRecipients(dbParameters.ObjectContext,messageRoutingRequest)
                .Recipients.Select(x=>x.Id.ToString()).ToArray();
        }
        /// <summary>
        /// Returns null for any id that is not a Guid, including null or blank, and for a person
        /// that is not found.
        /// </summary>
        protected string GetSenderName(ObjectContext objectContext, string vendorRequesterPersonId)
        {
            if (!Guid.TryParse(vendorRequesterPersonId, out var id))
                return null;

            var requestingPerson = objectContext.GetObject<Person>(id);
            return requestingPerson?.Name;
        }

        /// <summary>
        /// Null or DateTime.MinValue yields null, which an interpolating caller prints as empty
        /// text.
        /// </summary>
        protected string GetBirthDateOnly(DateTime? birthDateTime)
        {
            if (birthDateTime == null || birthDateTime == DateTime.MinValue) return null;
            
            return birthDateTime.Value.FormatAsLocalTimeDateOnly("M/d/yyyy");
          
        }
        #region PRIVATE
        /// <summary>
        /// Loads the calendar and, as a side effect, fills Provider from its DefaultProvider unless
        /// a provider is already cached. Returns the calendar name, a placeholder, or null when the
        /// id parses but no calendar exists.
        /// </summary>
        private string GetCalendar(MessageConversionDbParameters dbParameters, 
            string vendorAppointmentResourceId)
        {
            if (dbParameters.Calendar != null)
                return dbParameters.Calendar.Name;
            if (string.IsNullOrWhiteSpace(vendorAppointmentResourceId))
                return "Calendar Not Selected";
            
            if (!Guid.TryParse(vendorAppointmentResourceId, out var calendarUid))
                return "Calendar Not Found";
            
            // A null lookup result leaves Calendar empty, so a later call with the same cache
            // tries the lookup again.
            dbParameters.Calendar = dbParameters.ObjectContext.GetObject<ListCalendar>(calendarUid);
            
            if (dbParameters.Provider == null)
                dbParameters.Provider = dbParameters.Calendar?.DefaultProvider;
            
            return dbParameters.Calendar?.Name;
        }
        #endregion
    }
}

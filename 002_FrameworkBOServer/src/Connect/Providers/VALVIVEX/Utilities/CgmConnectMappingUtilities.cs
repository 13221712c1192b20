/*
 * Converts local connect models into the remote service's record types. Identifiers become strings
 * through ToString, date-times use one fixed text format, and Inactive flags become Active.
 * Appointment and service-site mapping return null when required person or address data is
 * missing, and the callers treat that null as a skip or a failure.
 */
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Models;
using cyviRix.FrameworkBO.Services.Connect.Models;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX.Utilities
{
    public class CgmConnectMappingUtilities : IValvivexConnectMappingUtilities
    {
        /// <summary>
        /// T and Z are literal characters in a custom format. The value's own clock time is written
        /// with a trailing Z, and there is no conversion to UTC.
        /// </summary>
        private static string _dateTimeFormat = "yyyy-MM-ddTHH:mm:ss.fffZ";

        public CgmAppointmentRecord MapAppointment(AppointmentForConnect appointment)
        {
            // Returns null for a missing appointment, person or address. SendAppointments logs
            // that case as a failure, and SendAppointment turns it into its not-found message.
            if (appointment == null || appointment.Person == null || appointment.Person.Address == null) return null;

            var mappedAddress = appointment.Person.Address;
            var cgmAddress = new CgmAddressModel
            {
                Street = mappedAddress.Street,
                City = mappedAddress.City,
                State = mappedAddress.State,
                Zip = mappedAddress.Zip
            };

            var appointmentPerson = appointment.Person;
            // CommunicationPreference must not be null or this throws. Empty email, SMS and voice
            // values are sent as null rather than as empty strings. All opt-out flags are sent as
            // false whatever the local data says.
            var patient = new CgmPatientModel
            {
                Address = cgmAddress,
                ContactId = appointmentPerson.Id.ToString(),
                FirstName = appointmentPerson.FirstName,
                LastName = appointmentPerson.LastName,
                Dob = appointmentPerson.BirthDate.ToString(_dateTimeFormat),
                Email = !string.IsNullOrEmpty(appointmentPerson.CommunicationPreference.Email) ? appointmentPerson.CommunicationPreference.Email : null,
                EmailOptOut = false,
                Language = appointmentPerson.Language,
                Sms = !string.IsNullOrEmpty(appointmentPerson.CommunicationPreference.Sms) ? appointmentPerson.CommunicationPreference.Sms : null,
                SmsOptOut = false,
                Voice = !string.IsNullOrEmpty(appointmentPerson.CommunicationPreference.Voice) ? appointmentPerson.CommunicationPreference.Voice : null,
                VoiceOptOut = false,
                InstantNotificationOptOut = false,
            };

            return new CgmAppointmentRecord
            {
                AppointmentCancelled = appointment.IsCanceled,
                AppointmentConfirmed = appointment.IsConfirmmed,
                AppointmentTime = appointment.StartDateTime.ToString(_dateTimeFormat),
                AppointmentTypeId = appointment.AppointmentTypeId.ToString(),
                LocationId = appointment.ServiceSiteId.ToString(),
                Patient = patient,
                ProviderId = appointment.RenderingProviderId.ToString(),
                RecordId = appointment.Id.ToString()
            };
        }

        /// <summary>
        /// Sets Active to the inverse of Inactive and always sends IsNewPatientType as false.
        /// </summary>
        public CgmAppointmentTypeTableItem MapAppointmentType(AppointmentTypeForConnect appointmentType)
        {
            return new CgmAppointmentTypeTableItem
            {
                Active = !appointmentType.Inactive,
                IsNewPatientType = false,
                AppointmentTypeId = appointmentType.Id.ToString(),
                AppointmentTypeName = appointmentType.Name
            };
        }

        /// <summary>
        /// The address is the only value checked for null. A site without one maps to null instead
        /// of a location with no address.
        /// </summary>
        public CgmLocationTableItem MapServiceSite(ServiceSiteForConnect serviceSite)
        {
            var serviceSiteAddress = serviceSite.Address;
            if (serviceSiteAddress == null) return null;

            var mappedAddress = new CgmAddressModel
            {
                Street = serviceSiteAddress.Street,
                City = serviceSiteAddress.City,
                State = serviceSiteAddress.State,
                Zip = serviceSiteAddress.Zip
            };

            return new CgmLocationTableItem
            {
                Active = !serviceSite.Inactive,
                PhoneNumber = serviceSite.PhoneNumber,
                PhysicalAddress = mappedAddress,
                LocationId = serviceSite.Id.ToString(),
                LocationName = serviceSite.Name
            };
        }

        /// <summary>
        /// Same pattern as the appointment type mapping: the inverted Inactive flag, with
        /// IsNewPatientType always false.
        /// </summary>
        public CgmProviderTableItem MapProvider(ProviderForConnect provider)
        {
            return new CgmProviderTableItem
            {
                Active = !provider.Inactive,
                IsNewPatientType = false,
                ProviderId = provider.Id.ToString(),
                ProviderName = provider.Name
            };
        }
    }
}

/*
 * Plain data classes with no behaviour of their own. They describe appointment records and
 * patients, appointment status with its events and per-channel notifications, and lookup-table
 * items for providers, appointment types and locations. CgmAppointmentStatus nests its events and
 * notifications, and each notification carries its own event array. CgmAppointmentRecord embeds a
 * CgmPatientModel. CgmAddressModel is shared by patients and locations. Times and dates stay as
 * raw strings and are never parsed here.
 */
using System;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX.Models
{
    public class CgmAppointmentEvent
    {
        public ValvivexAppointmentEventResult Results { get; set; }
        public string Time { get; set; }
        public ValvivexAppointmetnEventType Type { get; set; }
        public string FailureReason { get; set; }
    }

    public class CgmAppointmentStatus
    {
        public bool Canceled { get; set; }
        public bool Confirmed { get; set; }
        /// <summary>
        /// Events for the appointment as a whole. Events for each notification are kept separately
        /// under the entries of Notifications.
        /// </summary>
        public CgmAppointmentEvent[] Events { get; set; }
        public string Final { get; set; }
        public string RecordID { get; set; }
        public CgmNotificationStatus[] Notifications { get; set; }
    }

    public class CgmAppointmentRecordResponse
    {
        public string AppointmentId { get; set; }
        public string FailReason { get; set; }
        public string RecordId { get; set; }
        /// <summary>
        /// Success and FailReason are independent properties, and nothing here keeps them
        /// consistent with each other.
        /// </summary>
        public bool Success { get; set; }
    }

    public class CgmNotificationStatus
    {
        public string NotificationType { get; set; }
        public bool Delivered { get; set; }
        public CgmAppointmentEvent[] Events { get; set; }
    }

    public class CgmAppointmentRecord
    {
        /// <summary>
        /// The cancel and confirm flags on the record are separate from the Canceled and Confirmed
        /// flags on CgmAppointmentStatus.
        /// </summary>
        public bool AppointmentCancelled { get; set; }
        public bool AppointmentConfirmed { get; set; }
        public string AppointmentTime { get; set; }
        public string AppointmentTypeId { get; set; }
        public string LocationId { get; set; }
        public CgmPatientModel Patient { get; set; }
        public string ProviderId { get; set; }
        public string RecordId { get; set; }
    }
    public class CgmProviderTableItem
    {
        public bool Active { get; set; }
        /// <summary>
        /// Unlike the appointment-type item, the provider item also carries a new-patient flag.
        /// </summary>
        public bool IsNewPatientType { get; set; }
        public string ProviderId { get; set; }
        public string ProviderName { get; set; }
    }
    public class CgmAppointmentTypeTableItem
    {
        public bool Active { get; set; }
        public bool IsNewPatientType { get; set; }
        public string AppointmentTypeId { get; set; }
        public string AppointmentTypeName { get; set; }
    }
    public class CgmLocationTableItem
    {
        public bool Active { get; set; }
        public string PhoneNumber { get; set; }
        public CgmAddressModel PhysicalAddress { get; set; }
        public string LocationId { get; set; }
        public string LocationName { get; set; }
    }
    public class CgmAddressModel
    {
        public string City { get; set; }
        public string State { get; set; }
        public string Street { get; set; }
        public string Zip { get; set; }
    }
    public class CgmPatientModel
    {
        public CgmAddressModel Address { get; set; }
        public string ContactId { get; set; }
        /// <summary>
        /// Held as text with no format applied by this class.
        /// </summary>
        public string Dob { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Each contact channel pairs its address text with its own opt-out flag. Because bool
        /// defaults to false, an unset flag means not opted out.
        /// </summary>
        public bool EmailOptOut { get; set; }
        public string FirstName { get; set; }
        public string Language { get; set; }
        public string LastName { get; set; }
        public string Sms { get; set; }
        public bool SmsOptOut { get; set; }
        public string Voice { get; set; }
        public bool VoiceOptOut { get; set; }
        /// <summary>
        /// Separate from the three per-channel opt-out flags.
        /// </summary>
        public bool InstantNotificationOptOut { get; set; }
    }
}

/*
 * Serves as the abstract base of appointment entities and is used only through derived types. It
 * maps the scheduling fields, such as times, status, type, calendar, room and service site. It
 * also maps those involved: patient, account, case, providers and financial center. The related
 * superbills, visits and connection rows are those found by this appointment's key. Several dates
 * appear twice, as a plain DateTime and as a nullable twin reading the same named value, so
 * callers can tell an unset value apart.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public abstract class AppointmentBase : EntityObject
    {
        public Account Account { get { return GetRelatedObject<Account>("AccountUid"); } set { SetRelatedObject("AccountUid", value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AccountUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListAppointmentStatus AppointmentStatus { get { return GetRelatedObject<ListAppointmentStatus>("AppointmentStatusUid"); } set { SetRelatedObject("AppointmentStatusUid", value); } }
        /// <summary>
        /// A stored flag, not computed from AppointmentStatusUid; this class never sets it when the
        /// status changes.
        /// </summary>
        public bool AppointmentStatusChanged { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid AppointmentStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListAppointmentType AppointmentType { get { return GetRelatedObject<ListAppointmentType>("AppointmentTypeUid"); } set { SetRelatedObject("AppointmentTypeUid", value); } }
        public Guid AppointmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AuthorizationCode { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Navigates through CalendarUid, which is declared further down in the class.
        /// </summary>
        public ListCalendar Calendar { get { return GetRelatedObject<ListCalendar>("CalendarUid"); } set { SetRelatedObject("CalendarUid", value); } }
        /// <summary>
        /// Only the key is mapped; this class has no navigation property for the call-confirm
        /// status.
        /// </summary>
        public Guid CallConfirmStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime CheckinDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Same CheckinDateTime value as the property above, typed as nullable so an appointment
        /// not yet checked in reads as null.
        /// </summary>
        public DateTime? CheckinDateTimeNull { get { return GetValue<DateTime?>("CheckinDateTime"); } set { SetValue(value, "CheckinDateTime"); } }
        public int ClaimingProviderCopayColumnTypeID { get { return GetValue<int>(); } set { SetValue(value); } }
        public DateTime DischargeDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable twin of DischargeDateTime, reading and writing the same named value.
        /// </summary>
        public DateTime? DischargeDateTimeNull { get { return GetValue<DateTime?>("DischargeDateTime"); } set { SetValue(value, "DischargeDateTime"); } }
        public DateTime EndDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable twin of EndDateTime, reading and writing the same named value.
        /// </summary>
        public DateTime? EndDateTimeNull { get { return GetValue<DateTime?>("EndDateTime"); } set { SetValue(value, "EndDateTime"); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Navigates through FinancialCenterUid, which is declared further down in the class.
        /// </summary>
        public FinancialCenter FinancialCenter { get { return GetRelatedObject<FinancialCenter>("FinancialCenterUid"); } set { SetRelatedObject("FinancialCenterUid", value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Patient Patient { get { return GetRelatedObject<Patient>("PatientUid"); } set { SetRelatedObject("PatientUid", value); } }
        public PatientCase PatientCase { get { return GetRelatedObject<PatientCase>("PatientCaseUid"); } set { SetRelatedObject("PatientCaseUid", value); } }
        public Guid PatientCaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The phone is stored as text: each read rebuilds it with Phone.Of, and each write stores
        /// Phone.XmlOf of the new value.
        /// </summary>
        public Phone Phone { get { return Phone.Of(this, GetValue<string>()); } set { SetValue(Phone.XmlOf(value)); } }
        /// <summary>
        /// Provider and RenderingProvider are both Provider objects but follow different keys,
        /// ProviderUid and RenderingProviderUid.
        /// </summary>
        public Provider Provider { get { return GetRelatedObject<Provider>("ProviderUid"); } set { SetRelatedObject("ProviderUid", value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Reason { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Only the key is mapped for the referring provider, with no navigation property.
        /// </summary>
        public Guid ReferredbyProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ReferringDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Provider RenderingProvider { get { return GetRelatedObject<Provider>("RenderingProviderUid"); } set { SetRelatedObject("RenderingProviderUid", value); } }
        public Guid RenderingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RoomUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListServiceSite ServiceSite { get { return GetRelatedObject<ListServiceSite>("ServiceSiteUid"); } set { SetRelatedObject("ServiceSiteUid", value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime StartDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable twin of StartDateTime, reading and writing the same named value.
        /// </summary>
        public DateTime? StartDateTimeNull { get { return GetValue<DateTime?>("StartDateTime"); } set { SetValue(value, "StartDateTime"); } }
        /// <summary>
        /// Holds the superbills whose AppointmentUid equals this appointment's key; the visit and
        /// connection lists use the same key.
        /// </summary>
        public IEntityObjectList<Superbill> SuperbillAppointment { get { return GetRelatedObjects<Superbill>("AppointmentUid"); } }
        public string TelehealthExternalUrl { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<Visit> VisitAppointment { get { return GetRelatedObjects<Visit>("AppointmentUid"); } }
        /// <summary>
        /// Created is 0, so it is also the ScheduleType of an appointment whose type was never set.
        /// </summary>
        public enum ScheduleTypes { Created = 0 }
        public Guid BillingProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<RelAppointmentConnect> RelAppointmentConnectAppointment { get { return GetRelatedObjects<RelAppointmentConnect>("AppointmentUid"); } }
        /// <summary>
        /// Navigates through the RoomUid key mapped above to a ListRoom object.
        /// </summary>
        public ListRoom Room { get { return GetRelatedObject<ListRoom>("RoomUid"); } set { SetRelatedObject("RoomUid", value); } }
        public ScheduleTypes ScheduleType { get { return GetValue<ScheduleTypes>(); } set { SetValue(value); } }
        /// <summary>
        /// A separate nullable value, not derived here from StartDateTime or its nullable twin.
        /// </summary>
        public DateTime? StartDateTimeUtc { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public Guid CalendarUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }
}

/*
 * One row of the appointment queue: appointment reason, status, time, type and room, patient
 * identity and demographics, eligibility and payer fields, provider and financial center ids,
 * visit times, and any unsubmitted charge capture and visit note summaries.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Appointments;

namespace AppService.Core.Models.AppointmentQueue
{
    public class AppointmentQueueDetailDto
    {
        public string AccountId { get; set; }
        public Guid AppointmentId { get; set; }
        public string AppointmentReason { get; set; }
        public string AppointmentStatus { get; set; }
        /// <summary>
        /// The appointment time is held as text, not a DateTime, so its format is whatever the
        /// producer writes.
        /// </summary>
        public string AppointmentTime { get; set; }
        public string AppointmentType { get; set; }
        public string BillingProviderId { get; set; }
        /// <summary>
        /// Calendar, CalendarTimeZoneShort and CollectionAlerted are typed object, so they can hold
        /// a value of any runtime type.
        /// </summary>
        public object Calendar { get; set; }
        public object CalendarTimeZoneShort { get; set; }
        /// <summary>
        /// Null means no check-in time is set; DischargeTime follows the same rule.
        /// </summary>
        public DateTime? CheckInTime { get; set; }
        public object CollectionAlerted { get; set; }
        public Guid CollectionStatusUid { get; set; }
        public string DateOfBirth { get; set; }
        public DateTime? DischargeTime { get; set; }
        public string EligibilityNote { get; set; }
        /// <summary>
        /// Null means no eligibility status is set.
        /// </summary>
        public int? EligibilityStatus { get; set; }
        public string EligibilitySubscriberID { get; set; }
        public string ExternalId { get; set; }
        public string FinancialCenterId { get; set; }
        public string LanguageId { get; set; }
        public string LanguageName { get; set; }
        public string MRN { get; set; }
        public string OtherPayerTypeCode { get; set; }
        public string PatientAkaName { get; set; }
        public Guid PatientId { get; set; }
        public string PlanMemberID { get; set; }
        public string RenderingProviderId { get; set; }
        public string Room { get; set; }
        public string ScheduleType { get; set; }
        public Guid? ServiceSiteId { get; set; }
        public ChargeCaptureDto UnsubmittedChargeCapture { get; set; }
        public Guid VisitId { get; set; }
        public List<VisitNoteSummaryDto> VisitNoteSummaries { get; set; }
    }
}

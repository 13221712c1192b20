/*
 * Flattens one patient medical device history row: device identity and description strings,
 * status, active and inactive dates with their time frames, patient and visit links, and row-state
 * flags.
 */
using System;
using AppService.Core.Models.Common;

namespace AppService.Core.Models.History
{
    public class MedicalDeviceDto
    {
        /// <summary>
        /// ActiveDate, ExpirationDate, InactiveDate and VisitDate are non-nullable, so an unset
        /// value reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime ActiveDate { get; set; }
        public string BrandName { get; set; }
        public string CompanyName { get; set; }
        public string ContainsNaturalRubberLatex { get; set; }
        public DateTime CreatedDateTime { get; set; }
        /// <summary>
        /// Nullable, unlike ActiveDate, and paired with DeviceActiveDateTimeFrame; the same pairing
        /// holds for the inactive date below.
        /// </summary>
        public DateTime? DeviceActiveDate { get; set; }
        public TimeFrameTypeDto DeviceActiveDateTimeFrame { get; set; }
        public string DeviceDescription { get; set; }
        public string DeviceHctp { get; set; }
        public string DeviceIdentifier { get; set; }
        public DateTime? DeviceInactiveDate { get; set; }
        public TimeFrameTypeDto DeviceInactiveDateTimeFrame { get; set; }
        public string DeviceName { get; set; }
        public string DonationId { get; set; }
        public string ErrorMessage { get; set; }
        public DateTime ExpirationDate { get; set; }
        public Guid GroupingId { get; set; }
        public bool Inactive { get; set; }
        public DateTime InactiveDate { get; set; }
        public bool IsCurrentHistoryRow { get; set; }
        public bool IsDelete { get; set; }
        public string IssuingAgency { get; set; }
        public string LotNumber { get; set; }
        /// <summary>
        /// Held as a string rather than a DateTime, so this type does no date parsing or checking.
        /// </summary>
        public string ManufacturingDate { get; set; }
        public Guid? MedicalDeviceStatusId { get; set; }
        public string MedicalDeviceStatusName { get; set; }
        public string ModelNumber { get; set; }
        public string MriSafetyStatus { get; set; }
        public string Notes { get; set; }
        public Guid PatientId { get; set; }
        /// <summary>
        /// A string here, while MedicalDeviceEntityDto keys the same kind of row with the Guid
        /// PatientMedicalDeviceId.
        /// </summary>
        public string PatientMedicalDeviceHistoryId { get; set; }
        public int Sequence { get; set; }
        public string SerialNumber { get; set; }
        public string UniqueDeviceIdentifier { get; set; }
        public DateTime VisitDate { get; set; }
        public Guid VisitId { get; set; }
    }
}

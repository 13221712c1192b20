/*
 * Holds a patient medical device row with raw device XML strings, last-modified audit fields, and
 * date, status and link members like those of MedicalDeviceDto.
 */
using System;
using AppService.Core.Models.Common;

namespace AppService.Core.Models.History
{
    public class MedicalDeviceEntityDto
    {
        public DateTime ActiveDate { get; set; }
        public string BrandName { get; set; }
        public DateTime CreatedDateTime { get; set; }
        public DateTime? DeviceActiveDate { get; set; }
        public TimeFrameTypeDto DeviceActiveDateTimeFrame { get; set; }
        public string DeviceId { get; set; }
        public DateTime? DeviceInactiveDate { get; set; }
        public TimeFrameTypeDto DeviceInactiveDateTimeFrame { get; set; }
        public string DeviceXml { get; set; }
        public string GmdnPtName { get; set; }
        public Guid GroupingId { get; set; }
        public bool Inactive { get; set; }
        /// <summary>
        /// Nullable here but non-nullable in MedicalDeviceDto, so code copying this value across
        /// must decide what null becomes there.
        /// </summary>
        public DateTime? InactiveDate { get; set; }
        public bool IsCurrentHistoryRow { get; set; }
        public bool IsDelete { get; set; }
        public Guid? LastModifiedById { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid? MedicalDeviceStatusId { get; set; }
        public string Notes { get; set; }
        public Guid PatientId { get; set; }
        /// <summary>
        /// A Guid key, while MedicalDeviceDto holds PatientMedicalDeviceHistoryId as a string.
        /// </summary>
        public Guid PatientMedicalDeviceId { get; set; }
        public int Sequence { get; set; }
        public string UniqueDeviceId { get; set; }
        public string UniqueDeviceXml { get; set; }
        public DateTime VisitDate { get; set; }
        public Guid VisitId { get; set; }
    }
}

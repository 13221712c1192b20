/*
 * A flat DTO for one row of a patient's medical device history, filled by the history mapper
 * profile. Its Id properties come from the entity's Uid columns.
 */
using System;
using AppService.Core.Models.Common;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class PatientMedicalDeviceHistoryDto
    {
        /// <summary>
        /// Filled from the entity's PatientMedicalDeviceHistoryUid, so it is the history row's key.
        /// </summary>
        public Guid PatientMedicalDeviceId { get; set; }

        public bool IsCurrentHistoryRow { get; set; }

        public Guid PatientId { get; set; }

        public Guid? VisitId { get; set; }

        public Guid? GroupingId { get; set; }

        public string DeviceId { get; set; }

        public string BrandName { get; set; }

        public string GmdnPtName { get; set; }

        public string DeviceXml { get; set; }

        public string UniqueDeviceId { get; set; }

        public string UniqueDeviceXml { get; set; }

        /// <summary>
        /// Null when the source date wrapper has no value.
        /// </summary>
        public DateTime? DeviceActiveDate { get; set; }

        public TimeFrameTypeDto DeviceActiveDateTimeFrame { get; set; }

        public DateTime? DeviceInactiveDate { get; set; }

        public TimeFrameTypeDto DeviceInactiveDateTimeFrame { get; set; }

        public bool IsDelete { get; set; }

        public bool Inactive { get; set; }

        public string Notes { get; set; }

        public DateTime? ActiveDate { get; set; }

        public DateTime? InactiveDate { get; set; }

        /// <summary>
        /// The history query sorts on the entity's Sequence in descending order, so a later value
        /// means a more recent row.
        /// </summary>
        public DateTime? Sequence { get; set; }

        public Guid? MedicalDeviceStatusId { get; set; }

        public Guid? LastModifiedById { get; set; }

        /// <summary>
        /// Unlike the other dates here, this one is not nullable and cannot signal a missing value.
        /// </summary>
        public DateTime LastModifiedDate { get; set; }

        public DateTime? CreatedDateTime { get; set; }
    }
}

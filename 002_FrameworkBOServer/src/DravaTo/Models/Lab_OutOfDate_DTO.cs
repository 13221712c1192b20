/*
 * Flat lab row that holds order-level fields, such as placer and filler order numbers, battery and
 * review data, alongside result-level fields such as value, units, range and flags. Both
 * VendorLabMasterId and VendorLabDetailId are carried, so the order's fields sit next to each
 * result's own fields.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Lab_OutOfDate_DTO : IHaveAPatient
    {
        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; } // FirstName
        public string PatientLastName { get; set; } // LastName
        public string PatientExternalId { get; set; } // ExternalId
        /// <summary>
        /// Order-level Guid; VendorLabDetailId below identifies the individual result.
        /// </summary>
        public Guid VendorLabMasterId { get; set; } // LabMasterId
        public Guid? VendorOrderingProviderId { get; set; } // OrderingProviderId
        public Guid? VendorAttendingProviderId { get; set; } // AttendingProviderId
        public string PlacerOrderNumber { get; set; } // PlacerOrderNum
        public string FillerOrderNumber { get; set; } // FillerOrderNum
        public DateTime ReportedDate { get; set; } // ReportedDate
        public string SourceBatteryId { get; set; } // SourceBatteryId
        public string SourceBatteryDescription { get; set; } // SourceBatteryDescription
        public string LabCode { get; set; } // LabCode
        public string LabCodeSystem { get; set; } // LabCodeSystem
        /// <summary>
        /// Not nullable, so a row with no review date reads as DateTime.MinValue, while
        /// ReviewVendorUserId can be null.
        /// </summary>
        public DateTime ReviewDate { get; set; } // ReviewDate
        public Guid? ReviewVendorUserId { get; set; } // ReviewUserId
        public DateTime VendorModifyDate { get; set; } // VendorModifyDate
        public Guid VendorLabDetailId { get; set; } // VendorLabDetailId
        /// <summary>
        /// The result code is kept as flat name and system strings, while SaveLabDto carries the
        /// same pair as one SystemCodeDto ResultCode.
        /// </summary>
        public string ResultCodeName { get; set; } // ResultCode_Name
        public string ResultCodeSystem { get; set; } // ResultCode_CodeSystem
        public Guid? VendorLaboratoryId { get; set; } // VendorLaboratoryId
        public string Value { get; set; } // Value
        /// <summary>
        /// Position of this result row; it defaults to 0 when unset.
        /// </summary>
        public int SequenceNumber { get; set; } // SequenceNumber
        public string ObsDescription { get; set; } // ObsDescription
        public DateTime ObsDate { get; set; } // ObsDate
        public string Units { get; set; } // Units
        public string Range { get; set; } // Range
        public string Flags { get; set; } // Flags
        public string Note { get; set; } // Note
    }


}

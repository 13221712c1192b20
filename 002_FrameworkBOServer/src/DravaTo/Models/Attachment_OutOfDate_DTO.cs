/*
 * Holds one result row with the patient's names, external id and inactive flag, plus vendor ids
 * for person, encounter, ordering provider and laboratory, along with the code, narrative and
 * flags of the result. It is pure data with no behaviour.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Implementing IHaveAPatient lets this row be passed wherever that interface is expected.
    /// </summary>
    public class Attachment_OutOfDate_DTO : IHaveAPatient
    {
        public string VendorImagingResultId { get; set; } // VendorImagingResultId
        public string VendorPracticeId;
        public string PatientFirstName { get; set; } // FirstName
        public string PatientLastName { get; set; } // LastName
        public string PatientExternalId { get; set; } // ExternalId
        public bool PatientInactive { get; set; } // PatInactive
        public string VendorPersonId { get; set; } // VendorPersonId
        public string VendorEncounterId { get; set; } // VendorEncounterId
        /// <summary>
        /// Not nullable, so an unset modify date reads as DateTime.MinValue rather than null.
        /// </summary>
        public DateTime VendorModifyDate { get; set; } // VendorModifyDate
        public string VendorOrderingProviderId { get; set; } // VendorOrderingProviderId
        public string AttachmentContentType { get; set; } // AttachmentContentType
        public string ProcedureCode { get; set; } // ProcedureCode
        public string CodeSystemType { get; set; } // CodeSystemType
        public string TestDescription { get; set; } // TestDescription
        public string ResultNarrative { get; set; } // ResultNarrative
        /// <summary>
        /// Nullable, unlike VendorModifyDate, so a missing observation date stays null instead of
        /// defaulting to DateTime.MinValue.
        /// </summary>
        public DateTime? ObservationDate { get; set; } // ObservationDate
        public string ResultFlags { get; set; } 
        public string VendorLaboratoryId { get; set; } // VendorLaboratoryId
    }
}

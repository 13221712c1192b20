/*
 * Flat record of one immunization event: patient identity, vendor Guids, dose details such as lot,
 * route and site, the CVX code, integer status fields, and the code's name and system kept as
 * separate columns.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ImmunizationHistory_OutOfDate_DTO : IHaveAPatient
    {
        public string PatientExternalId { get; set; }
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public Guid VendorPersonId { get; set; }
        public Guid VendorImmunizationId { get; set; }
        public DateTime ImmunizationDate { get; set; }
        /// <summary>
        /// Separate flag beside ImmunizationDate, because a DateTime alone cannot show whether its
        /// time part was recorded or left at midnight.
        /// </summary>
        public bool ImmunizationDateHasTime { get; set; }
        public string Name { get; set; }
        public int Sequence { get; set; }
        public string Comments { get; set; }
        public string Amount { get; set; }
        public string LotNumber { get; set; }
        /// <summary>
        /// Not nullable, so a record without an expiration date carries DateTime.MinValue.
        /// </summary>
        public DateTime ExpirationDate { get; set; }
        public string MfgName { get; set; }
        public string Route { get; set; }
        public string Site { get; set; }
        public string CVXCode { get; set; }
        public Guid? VendorProviderId { get; set; }
        public Guid? VendorEncounterId { get; set; }
        public Guid? VendorLocationId { get; set; }
        public int CdaActStatusType { get; set; }
        public Guid? VendorModifyUserId { get; set; }
        public DateTime VendorModifyDate { get; set; }
        public int ImmunizationStatus { get; set; }
        /// <summary>
        /// The immunization code is split into name and code-system columns here, whereas
        /// SaveImmunizationDto carries it as a single SystemCodeDto.
        /// </summary>
        public string ImmunizationCode_Name { get; set; }
        public int? ImmunizationCode_CodeSystemType { get; set; }
        /// <summary>
        /// Nullable int, so a record with no refusal code holds null rather than 0.
        /// </summary>
        public int? RefusalCode { get; set; }
    }
}

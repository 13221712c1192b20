/*
 * Flat record of one patient medical device entry: device identifier, signing authority, device
 * code, scoping entity, description, vendor person, provider and procedure Guids, and last modify
 * date.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Carries patient names but no PatientExternalId, and does not implement IHaveAPatient.
    /// </summary>
    public class PatientMedicalDeviceHistory_OutOfDate_DTO
    {
        public string PatientLastName { get; set; }
        public string PatientFirstName { get; set; }
        public Guid PatientMedicalDeviceHistoryUid { get; set; }
        public Guid GroupingUid { get; set; }
        public string VendorUniqueDeviceIdentifier { get; set; }  
        public string SigningAuthority { get; set; }  
        public Guid VendorPersonId { get; set; }  
        public Guid? VendorProviderId { get; set; }  
        public Guid? VendorEncounterProcedureId { get; set; }  
        public string Description { get; set; }  
        public string DeviceCode { get; set; }
        public string ScopingEntity { get; set; }  
        public DateTime VendorModifyDate { get; set; }
        /// <summary>
        /// Inactive is text rather than a bool, so this type does not fix its allowed values.
        /// </summary>
        public string Inactive { get; set; }
    }
}

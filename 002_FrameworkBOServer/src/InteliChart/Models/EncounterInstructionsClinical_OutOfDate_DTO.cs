/*
 * A flat row for one patient instruction tied to a visit, with the patient and provider names, a
 * table name and a last-modified date. Implements IHaveAPatient.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class EncounterInstructionsClinical_OutOfDate_DTO : IHaveAPatient
    {
        public Guid VendorEncounterInstructionsId { get; set; }
        public string PatientInstruction { get; set; }
        public Guid VisitUid { get; set; }

        #region IHaveAPatient

        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }

        #endregion

        public Guid ProviderUid { get; set; }
        public string ProviderFirstName { get; set; }
        public string ProviderLastName { get; set; }
        
        /// <summary>
        /// Non-nullable, so an unset value reads as DateTime.MinValue instead of null.
        /// </summary>
        public DateTime LastModifiedDate { get; set; }
        public string TableName { get; set; }
    }
}

/*
 * A flat row for one diagnosis on a visit. It holds vendor ids, source and SNOMED codes, modify
 * data and the last successful transmission time. Implements IHaveAPatient using only the
 * patient's names and external id.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class VisitDiagnosis_OutOfDate_DTO : IHaveAPatient
    {
        public Guid VendorEncounterId { get; set; }
        public Guid VendorPersonId { get; set; }
        public Guid VendorProviderId { get; set; }
        public Guid VendorEncounterDiagnosisId { get; set; }
        /// <summary>
        /// ReportedDate is a string, while VendorModifyDate and the transmission time are DateTime
        /// values.
        /// </summary>
        public string ReportedDate { get; set; }
        public string SourceDxCode { get; set; }
        public string SourceDxType { get; set; }
        public Guid VendorModifyUserId { get; set; }
        public string SourceDxDescription { get; set; }
        public DateTime VendorModifyDate { get; set; }
        public string SnomedCode { get; set; }
        /// <summary>
        /// Non-nullable, so a diagnosis that was never transmitted reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastSuccessfulTransmissionDateUTC { get; set; }

        #region IHaveAPatient

        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }

        #endregion

    }
}

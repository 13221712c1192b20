/*
 * A flat row for one medical-history diagnosis of a patient. It carries the patient identity, the
 * source disease, the SNOMED number and several dates. Implements IHaveAPatient.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Patient_MedicalHistory_OutOfDate_DTO : IHaveAPatient
    {

        #region IHaveAPatient

        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }

        #endregion

        #region Properties

        public Guid PatientProblemDiagnosisHistoryUid { get; set; }
        public Guid GroupingUid { get; set; }
        /// <summary>
        /// All four dates in this class are non-nullable, so any date missing from the source reads
        /// as DateTime.MinValue.
        /// </summary>
        public DateTime ReportedDate { get; set; }
        public DateTime PhysicalExamDate { get; set; }
        public DateTime DiagnosisDate { get; set; }
        public string SourceDisease { get; set; }
        public string SNOMEDNumber { get; set; }
        public DateTime MedicalHistoryLastModifiedDateTime { get; set; }
        #endregion

    }
}

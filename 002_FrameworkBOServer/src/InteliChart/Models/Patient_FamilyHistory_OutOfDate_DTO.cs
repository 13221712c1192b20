/*
 * A flat row for one family-history condition of a patient. It carries the patient identity, the
 * source and SNOMED relationship and condition text, onset and death details, and last-modified
 * data. Implements IHaveAPatient.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Patient_FamilyHistory_OutOfDate_DTO : IHaveAPatient
    {
        #region IHaveAPatient

        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }

        #endregion

        #region Properties
        public Guid PatientFamilyHistoryDiseaseUid { get; set; }
        public string MemberName { get; set; }
        public string SourceRelationship { get; set; }
        public string SourceCondition { get; set; }
        /// <summary>
        /// Null means no onset age was recorded, which is different from an age of 0.
        /// </summary>
        public int? OnsetAge { get; set; }
        /// <summary>
        /// Nullable, so it has three states: true, false or not recorded.
        /// </summary>
        public bool? IsCauseOfDeath { get; set; }
        /// <summary>
        /// Non-nullable, so a missing date reads as DateTime.MinValue.
        /// </summary>
        public DateTime ReportedDate { get; set; }
        public string SNOMEDRelationship { get; set; }
        public string SNOMEDCondition { get; set; }
        public string SNOMEDProblemStatusTypeCtCode { get; set; }
        public bool? IsDisplayed { get; set; }
        public Guid? VendorEncounterId { get; set; }
        public bool IsBiologicialRelationship { get; set; }
        public DateTime FamilyHistoryLastModifiedDateTime { get; set; }
        /// <summary>
        /// Null when no modifying user is known. The matching date at 173 cannot be null.
        /// </summary>
        public Guid? FamilyHistoryLastModifiedByUid { get; set; }

        #endregion

    }
}

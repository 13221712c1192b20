/*
 * Flat row pairing one patient history question with its answer for a visit, along with patient
 * and provider names, the answer's SNOMED concept and description ids, and modification and
 * transmission timestamps.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using System;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Cognitive_Status_OutOfDate_DTO : IHaveAPatient
    {
        public Guid PatientHistoryDetailUid { get; set; }
        public Guid VisitUid { get; set; }
        public DateTime VisitDate { get; set; }
        public Guid QuestionUid { get; set; }
        public Guid PatientHistoryUid { get; set; }
        public string HistoryGroupName { get; set; }
        public DateTime ActiveDate { get; set; }
        /// <summary>
        /// Not nullable, so a row with no inactive date carries DateTime.MinValue here rather than
        /// null.
        /// </summary>
        public DateTime InactiveDate { get; set; }
        public Guid PersonUid { get; set; }
        public bool PatientInactive { get; set; }
        public string PatientFirstName { get; set; }
        public string PatientLastName { get; set; }
        public string PatientExternalId { get; set; }
        public Guid ProviderUid { get; set; }
        public string ProviderFirstName { get; set; }
        public string ProviderLastName { get; set; }
        public string QuestionName { get; set; }
        public Guid? AnswerUid { get; set; }
        public string AnswerName { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid? LastModifiedByUid { get; set; }

        public string AnswerSnomedConceptID { get; set; }

        public Guid? AnswerSnomedDescriptionUid { get; set; }
        /// <summary>
        /// The lowercase name is kept as declared, so any mapping that matches columns by name
        /// depends on this exact spelling.
        /// </summary>
        public string term { get; set; }

        /// <summary>
        /// The DateTime type does not enforce UTC, so its Kind depends on whoever sets the value.
        /// </summary>
        public DateTime LastSuccessfulTransmissionDateUTC { get; set; }
    }
}

/*
 * Holds one answered functional status question from a visit. It carries the question and answer,
 * the history group and history ids, active and inactive dates, and the patient and provider it
 * concerns, with their names.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Functional_Status_OutOfDate_DTO : FrameworkBO.Server.InteliChart.Infrastructure.IHaveAPatient
    {
        public Guid PatientHistoryDetailUid { get; set; }
        public Guid VisitUid { get; set; }
        public DateTime VisitDate { get; set; }
        public Guid QuestionUid { get; set; }
        public Guid PatientHistoryUid { get; set; }
        public string HistoryGroupName { get; set; }
        public DateTime ActiveDate { get; set; }
        /// <summary>
        /// A non-nullable DateTime, so a row with no end date still holds a value,
        /// DateTime.MinValue if nothing sets it.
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
        /// <summary>
        /// The answer id may be null, so readers must not assume that an answer record exists.
        /// </summary>
        public Guid? AnswerUid { get; set; }
        public string AnswerName { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid? LastModifiedByUid { get; set; }
        public string AnswerSnomedConceptID { get; set; }
        public Guid? AnswerSnomedDescriptionUid { get; set; }
        public string term { get; set; }
    }
}

/*
 * A flat row for one visit. It carries the patient identity, the provider and service site,
 * encounter dates, free-text assessment and complaint, primary diagnosis and procedure data, place
 * of service, and modification and transmission times. Implements IHaveAPatient.
 */
using System;
using AppService.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class Visit_OutOfDate_DTO : IHaveAPatient
    {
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
        /// Null when the visit has no service site.
        /// </summary>
        public Guid? ServiceSiteUid { get; set; }
        public string ServiceSiteName { get; set; }
        /// <summary>
        /// The encounter dates are strings, so no date parsing happens here.
        /// </summary>
        public string EncounterStartDate { get; set; }
        public string EncounterEndDate { get; set; }
        public string FreeTextAssessment { get; set; }
        public string FreeTextChiefComplaint { get; set; }
        public string PrimaryDxCode { get; set; }
        public string PrimaryDxDescriptionFromClaim { get; set; }
        /// <summary>
        /// Both primary procedure values are int?, so null means no value was supplied.
        /// </summary>
        public int? PrimaryPxCode { get; set; }
        public int? PrimaryPxDescriptionFromClaim { get; set; }
        public int? PxSubmitSequence { get; set; }
        public int? RelatedDocumentsCount { get; set; }
        public string PlaceOfServiceId { get; set; }
        public string PlaceOfServiceName { get; set; }
        public int? AssessmentCode { get; set; }
        /// <summary>
        /// RCopia Office = 1, ProVisit = 2, BeachSide = 3
        /// </summary>
        public int EncounterType { get; set; }
        public DateTime VisitLastModifiedDate { get; set; }
        public Guid? VisitLastModifiedByUid { get; set; }
        /// <summary>
        /// Non-nullable, so a visit never transmitted reads as DateTime.MinValue.
        /// </summary>
        public DateTime LastSuccessfulTransmissionDateUTC { get; set; }
    }
}

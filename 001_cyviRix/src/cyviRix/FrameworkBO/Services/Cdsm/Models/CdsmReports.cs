/*
 * The report list produced from Persivia's reports result by CdsmReportMapper, which fills the
 * record fields by matching property names.
 */
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Cdsm.Models
{
    public class CdsmReports
    {
        public class CdsmReport
        {
            public string Id { get; set; }
            public string DecisionSupportNumber { get; set; }
            public string ProviderNPI { get; set; }
            public string ProviderName { get; set; }
            public string UserId { get; set; }
            public string PatientAge { get; set; }
            public string PatientMRN { get; set; }
            public string PatientGender { get; set; }
            public string PatientName { get; set; }
            public string SelectedServiceText { get; set; }
            public string SelectedServiceCode { get; set; }
            public string ServiceSelected { get; set; }
            public string SelectedIndicationText { get; set; }
            public string SelectedIndication { get; set; }
            public string SelectedIndicationCode { get; set; }
            public string AppropriatenessScore { get; set; }
            public string QcdsmCode { get; set; }
            public string HcpcsModifier { get; set; }
            public string ConsultationDate { get; set; }
            public DateTime? ConsultationDateTime { get; set; }
            public string CustomerId { get; set; }
            public string SessionId { get; set; }
        }
        public IList<CdsmReport> Records { get; set; }
        /// <summary>
        /// CdsmReportMapper ignores this property, so mapping never fills it.
        /// </summary>
        public string Error { get; set; }

        public CdsmReports()
        {
            // Records starts as an empty list, so callers can iterate it without a null check even
            // when no records were mapped.
            Records = new List<CdsmReport>();
        }
    }
}

/*
 * Builds a session request from credentials, patient, provider, printing and procedure parts, plus
 * the Ansi271 text, an eligibility date string and the origin URL.
 */
using System;

namespace AppService.Core.Models.PatientResponsibilityEstimator.Partner
{
    public class PostSessionRequest
    {
        public string Ansi271 { get; set; }
        public string EligibilityDate { get; set; }
        public EmedixCredentials EmedixCredentials { get; set; }
        public string OriginUrl { get; set; }
        public PatientDetails PatientDetails { get; set; }
        public PrintingDetails PrintingDetails { get; set; }
        public ProcedureCode[] ProcedureCodes { get; set; }
        public ServiceProviderDetails ServiceProviderDetails { get; set; }
    }
}

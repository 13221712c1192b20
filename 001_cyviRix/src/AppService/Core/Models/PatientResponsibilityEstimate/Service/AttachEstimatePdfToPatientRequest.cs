/*
 * A patient id and a session token, both strings, for attaching an estimate PDF.
 */
using System;

namespace AppService.Core.Models.PatientResponsibilityEstimate.Service
{
    public class AttachEstimatePdfToPatientRequest
    {
        public string PatientId { get; set; }
        public string SessionToken { get; set; }
    }
}

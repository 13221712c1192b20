using System;

namespace AppService.Core.Models.PatientResponsibilityEstimate.Service
{
    public class AttachEstimatePdfToPatientRequest
    {
        public Guid PatientId { get; set; }
        public string SessionToken { get; set; }
    }
}

using System;

namespace AppService.Core.Models.PatientResponsibilityEstimate.Service
{
    public class GetGatherDetailsRequest
    {
        public string AppointmentId { get; set; }
        public Guid PatientId { get; set; }
        public string SuperbillId { get; set; }
        public Guid VisitId { get; set; }
    }
}

using System;

namespace AppService.Core.Models.PatientResponsibilityEstimate.Service
{
    public class CreateSessionRequest
    {
        public string AppointmentId { get; set; }
        public string OriginUrl { get; set; }
        public Guid PatientId { get; set; }
        public string[] ProcedureIds { get; set; }
        public string ProviderId { get; set; }
        public string SuperbillId { get; set; }
        public Guid VisitId { get; set; }
    }
}

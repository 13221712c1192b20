/*
 * Ids for an estimate session, all held as strings, including a string array of procedure ids,
 * plus the origin URL.
 */
using System;

namespace AppService.Core.Models.PatientResponsibilityEstimate.Service
{
    public class CreateSessionRequest
    {
        public string AppointmentId { get; set; }
        public string OriginUrl { get; set; }
        public string PatientId { get; set; }
        public string[] ProcedureIds { get; set; }
        public string ProviderId { get; set; }
        public string SuperbillId { get; set; }
        public string VisitId { get; set; }
    }
}

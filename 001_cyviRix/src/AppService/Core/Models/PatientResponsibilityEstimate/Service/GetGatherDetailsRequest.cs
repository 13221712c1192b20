/*
 * Appointment, patient, superbill and visit ids, as strings, for gathering estimate details.
 */
using System;

namespace AppService.Core.Models.PatientResponsibilityEstimate.Service
{
    public class GetGatherDetailsRequest
    {
        public string AppointmentId { get; set; }
        public string PatientId { get; set; }
        public string SuperbillId { get; set; }
        public string VisitId { get; set; }
    }
}

/*
 * Carries the ids and service date the details lookup uses to pick the patient, provider and
 * account insurance.
 */
using System;

namespace FrameworkBO.Server.PatientResponsibilityEstimator
{
    public class PatientDetailsRequest
    {
        public Guid PatientUid { get; set; }
        public Guid ProviderUid { get; set; }
        public Guid AccountInsuranceUid { get; set; }
        public Guid AppointmentUid { get; set; }
        public Guid VisitUid { get; set; }
        public Guid SuperbillUid { get; set; }
        public DateTime DateOfService { get; set; }
    }
}

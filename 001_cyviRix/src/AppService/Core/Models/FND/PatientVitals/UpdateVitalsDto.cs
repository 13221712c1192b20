/*
 * Submits vital observations for a patient by a user; ObservationOrderId and VisitId are nullable,
 * so an update can carry no existing order or visit.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.Patients.Results;

namespace AppService.Core.Models.FND.PatientVitals
{
    public class UpdateVitalsDto
    {
        public Guid? ObservationOrderId { get; set; }
        public List<ComprehensivePatientVitalsDto.VitalObservation> Observations { get; set; }
        public Guid PatientId { get; set; }
        public Guid UserId { get; set; }
        public Guid? VisitId { get; set; }
    }
}

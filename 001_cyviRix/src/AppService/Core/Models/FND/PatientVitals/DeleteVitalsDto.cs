/*
 * Identifies a vitals observation order to delete, with the user and an optional visit.
 */
using System;

namespace AppService.Core.Models.FND.PatientVitals
{
    public class DeleteVitalsDto
    {
        public Guid ObservationOrderId { get; set; }
        public Guid UserId { get; set; }
        public Guid? VisitId { get; set; }
    }
}

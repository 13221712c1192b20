using System;

namespace AppService.Core.Models.FND.PatientVitals
{
    public class UpdateVitalsDto
    {
        public Guid? ObservationOrderId { get; set; }
        public object Observations { get; set; }
        public Guid PatientId { get; set; }
        public Guid UserId { get; set; }
        public Guid? VisitId { get; set; }
    }
}

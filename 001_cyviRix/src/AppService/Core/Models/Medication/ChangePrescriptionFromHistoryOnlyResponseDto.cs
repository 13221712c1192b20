using System;

namespace AppService.Core.Models.Medication
{
    public class ChangePrescriptionFromHistoryOnlyResponseDto
    {
        public string ChangeRxRelPatientMedicationId { get; set; }
        public Guid ChangeRxRelVisitMedicationId { get; set; }
        public string ChangeRxVisitId { get; set; }
        public string DiscontinuedRelPatientMedicationId { get; set; }
    }
}

/*
 * Change result: Guids of the change's patient medication, visit medication and visit, and of the
 * discontinued patient medication.
 */
using System;

namespace AppService.Core.Models.Medication
{
    public class ChangePrescriptionFromHistoryOnlyResponseDto
    {
        public Guid ChangeRxRelPatientMedicationId { get; set; }
        public Guid ChangeRxRelVisitMedicationId { get; set; }
        public Guid ChangeRxVisitId { get; set; }
        public Guid DiscontinuedRelPatientMedicationId { get; set; }
    }
}

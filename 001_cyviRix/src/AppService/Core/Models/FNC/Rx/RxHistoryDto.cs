using System.Collections.Generic;

namespace AppService.Core.Models.FNC.Rx
{
    public class RxHistoryDto
    {
        public class RxHistoryMedicationSubgroupDto
        {
        }

        public class RxHistoryMedicationGroupHeaderDto
        {
        }

        public class RxHistoryMedicationGroupDto
        {
        }

        public List<AppService.Core.Models.FNC.Rx.RxHistoryDto.RxHistoryMedicationGroupDto> Groups { get; set; }
        public PatientTakesNoMedicationsDto PatientTakesNoMeds { get; set; }
        public int TotalHistoryMedications { get; set; }
    }
}

/*
 * The medication history tree: top-level groups, each with a header title, nested child groups and
 * subgroups, and each subgroup holding a primary medication plus its list of medications;
 * alongside sit a total count and the no-medications answer.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.FNC.Rx
{
    public class RxHistoryDto
    {
        public class RxHistoryMedicationSubgroupDto
        {
            public List<RxHistoryMedicationDto> Medications { get; set; }
            public RxHistoryMedicationDto PrimaryMedication { get; set; }
        }

        public class RxHistoryMedicationGroupHeaderDto
        {
            public string Title { get; set; }
        }

        public class RxHistoryMedicationGroupDto
        {
            /// <summary>
            /// Groups holds the same type, so groups can nest to any depth; code walking the tree
            /// has to stop at a null or empty list.
            /// </summary>
            public List<AppService.Core.Models.FNC.Rx.RxHistoryDto.RxHistoryMedicationGroupDto> Groups { get; set; }
            public RxHistoryDto.RxHistoryMedicationGroupHeaderDto Header { get; set; }
            public List<AppService.Core.Models.FNC.Rx.RxHistoryDto.RxHistoryMedicationSubgroupDto> Subgroups { get; set; }
        }

        public List<AppService.Core.Models.FNC.Rx.RxHistoryDto.RxHistoryMedicationGroupDto> Groups { get; set; }
        public PatientTakesNoMedicationsDto PatientTakesNoMeds { get; set; }
        public int TotalHistoryMedications { get; set; }
    }
}

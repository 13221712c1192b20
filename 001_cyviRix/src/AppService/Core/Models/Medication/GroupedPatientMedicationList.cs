using System.Collections.Generic;

namespace AppService.Core.Models.Medication
{
    public class GroupedPatientMedicationList
    {
        public List<AppService.Core.Models.FNC.Rx.PmlGroup> Groups { get; set; }
        public bool PrintGroupLabels { get; set; }
    }
}

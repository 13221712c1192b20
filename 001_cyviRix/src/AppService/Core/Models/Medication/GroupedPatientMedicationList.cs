using System.Collections.Generic;

namespace AppService.Core.Models.Medication
{
    public class GroupedPatientMedicationList
    {
        public class PmlPatientMedication
        {
        }

        public class InfoButtonData
        {
            public string ErrorMessage { get; set; }
            public bool IsUrlValid { get; set; }
            public string Url { get; set; }
        }

        public List<AppService.Core.Models.FNC.Rx.PmlGroup> Groups { get; set; }
        public bool PrintGroupLabels { get; set; }
    }
}

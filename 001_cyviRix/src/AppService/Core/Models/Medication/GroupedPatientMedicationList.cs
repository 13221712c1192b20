/*
 * Medication list split into PmlGroup groups with a PrintGroupLabels flag, plus two nested types:
 * an empty PmlPatientMedication, and InfoButtonData holding a URL, its validity flag and an error
 * message.
 */
using System.Collections.Generic;
using AppService.Core.Models.FNC.Rx;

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

        public List<PmlGroup> Groups { get; set; }
        public bool PrintGroupLabels { get; set; }
    }
}

/*
 * Groups the diagnoses of one encounter and person in a single payload.
 */
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveEncounterDiagnosisDto : VendorIdBase
    {
        public string VendorEncounterId;
        public string VendorPersonId;
        /// <summary>
        /// Starts empty, so it is never null unless replaced.
        /// </summary>
        public IList<EncounterDiagnosisDto> Diagnoses = new List<EncounterDiagnosisDto>();
    }
}

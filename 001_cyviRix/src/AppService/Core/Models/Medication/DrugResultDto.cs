using System;

namespace AppService.Core.Models.Medication
{
    public class DrugResultDto
    {
        public enum DrugResultType
        {
            AllOthers,
            FormularyCpp,
            FormularyCppRxPlan,
            Household
        }

        public bool CanSkipSigwriter { get; set; }
        public DrugPatientConsentQueryDto Drug { get; set; }
        public string ProviderDefaultSIGName { get; set; }
        public string RelPatientMedicationId { get; set; }
        public string ResultType { get; set; }
        public string SigId { get; set; }
        public string SigText { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StopDate { get; set; }
    }
}

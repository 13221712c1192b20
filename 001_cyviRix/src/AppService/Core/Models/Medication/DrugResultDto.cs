/*
 * One drug search hit: its DrugDto, a result category, an optional patient medication Guid, sig ID
 * and text, optional start and stop dates, and a CanSkipSigwriter flag.
 */
using System;

namespace AppService.Core.Models.Medication
{
    public class DrugResultDto
    {
        public enum DrugResultType
        {
            /// <summary>
            /// AllOthers is 0, so an unset ResultType reads AllOthers.
            /// </summary>
            AllOthers,
            FormularyCpp,
            FormularyCppRxPlan,
            Household
        }

        public bool CanSkipSigwriter { get; set; }
        public DrugDto Drug { get; set; }
        public string ProviderDefaultSIGName { get; set; }
        public Guid? RelPatientMedicationId { get; set; }
        public DrugResultDto.DrugResultType ResultType { get; set; }
        public Guid? SigId { get; set; }
        public string SigText { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? StopDate { get; set; }
    }
}

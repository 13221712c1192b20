using System;

namespace AppService.Core.Models.FND.History
{
    public class ImmzCPIIDto
    {
        public DateTime? EffectiveDate { get; set; }
        public string ExpirationDate { get; set; }
        public string ImmunizationHistoryId { get; set; }
        public string ImmzCPIIId { get; set; }
        public string ImmzContraindicationId { get; set; }
        public string ImmzEvidenceOfImmunityId { get; set; }
        public string ImmzReactionId { get; set; }
        public string ImmzSpecialIndicationsId { get; set; }
    }
}

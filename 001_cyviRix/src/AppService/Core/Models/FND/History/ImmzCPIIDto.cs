namespace AppService.Core.Models.FND.History
{
    public class ImmzCPIIDto
    {
        public DateType EffectiveDate { get; set; }
        public DateType ExpirationDate { get; set; }
        public string ImmunizationHistoryId { get; set; }
        public string ImmzCPIIId { get; set; }
        public string ImmzContraindicationId { get; set; }
        public string ImmzEvidenceOfImmunityId { get; set; }
        public string ImmzReactionId { get; set; }
        public string ImmzSpecialIndicationsId { get; set; }
    }
}

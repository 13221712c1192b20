/*
 * One contraindication entry of an immunization history record, with effective and expiration
 * dates and optional evidence-of-immunity, reaction and special-indication ids; ImmzCPIIId itself
 * is nullable.
 */
using System;

namespace AppService.Core.Models.FND.History
{
    public class ImmzCPIIDto
    {
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public Guid ImmunizationHistoryId { get; set; }
        public Guid? ImmzCPIIId { get; set; }
        public Guid ImmzContraindicationId { get; set; }
        public Guid? ImmzEvidenceOfImmunityId { get; set; }
        public Guid? ImmzReactionId { get; set; }
        public Guid? ImmzSpecialIndicationsId { get; set; }
    }
}

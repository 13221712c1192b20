/*
 * A provider's default sig for a medication: its own id, the medication sig id, name, notes,
 * external id, and an optional configuration id.
 */
using System;

namespace AppService.Core.Models.FNC.Rx
{
    public class DefaultSigDto
    {
        public string ExternalId { get; set; }
        public Guid? KdbConfigurationId { get; set; }
        public Guid MedicationSigId { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public Guid ProviderDefaultSigId { get; set; }
    }
}

using System;

namespace AppService.Core.Models.FNC.Rx
{
    public class ProviderDefaultSIG
    {
        public string ExternalID { get; set; }
        public bool Inactive { get; set; }
        public bool IsCreated { get; set; }
        public string KdbConfigurationUid { get; set; }
        public Guid LastModifiedByUid { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid MedicationSIGUid { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public Guid ProviderDefaultSIGUid { get; set; }
    }
}

using System;

namespace AppService.Core.Models.FNC.Rx
{
    public class ProviderDefaultSIG
    {
        public string DrugName { get; set; }
        public string ExternalID { get; set; }
        public string FDB_MEDID { get; set; }
        public bool Inactive { get; set; }
        public bool IsCreated { get; set; }
        public string KdbConfigurationUid { get; set; }
        public Guid LastModifiedByUid { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public Guid MedicationSIGUid { get; set; }
        public string NDC { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public Guid ProviderDefaultSIGUid { get; set; }
        public string RXNORMCode { get; set; }
    }
}

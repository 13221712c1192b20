using System;

namespace AppService.Core.Models.RxWorkflow
{
    public class RxWorkflowQueueDto
    {
        public bool AreQueuedItemsCollapsed { get; set; }
        public bool ContainsEPCSItems { get; set; }
        public bool IsRequestOriginallyUnmatched { get; set; }
        public DateTime? OldestRxWorkflowQueuedDateTime { get; set; }
        public string PatientAge { get; set; }
        public string PatientDisplayName { get; set; }
        public Guid? PatientId { get; set; }
        public string ProviderId { get; set; }
        public object RxWorkflowQueueItems { get; set; }
        public int TotalNumberOfPrescriptions { get; set; }
        public int TotalNumberOfPrescriptionsReadyToPrescribe { get; set; }
    }
}

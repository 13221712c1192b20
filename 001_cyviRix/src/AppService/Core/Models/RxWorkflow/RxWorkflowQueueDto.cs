/*
 * A prescription workflow queue for one patient: queued items, an oldest-queued time, and EPCS,
 * collapse and unmatched flags. The two totals are plain ints and are not computed from
 * RxWorkflowQueueItems, so whatever code fills the queue must keep them consistent.
 */
using System;
using System.Collections.Generic;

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
        /// <summary>
        /// Starts as an empty list, so items can be added without a null check.
        /// </summary>
        public List<RxWorkflowQueueItemDto> RxWorkflowQueueItems { get; set; } = new List<RxWorkflowQueueItemDto>();
        public int TotalNumberOfPrescriptions { get; set; }
        public int TotalNumberOfPrescriptionsReadyToPrescribe { get; set; }
    }
}

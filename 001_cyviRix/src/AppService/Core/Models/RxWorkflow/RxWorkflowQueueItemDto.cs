/*
 * One queued prescription: a visit id, provider and supervising provider ids as strings, a status
 * id, a queued time, and EPCS and ready flags. Medid is typed only as object.
 */
using System;

namespace AppService.Core.Models.RxWorkflow
{
    public class RxWorkflowQueueItemDto
    {
        public bool IsEPCS { get; set; }
        public bool IsReadyToPrescribe { get; set; }
        public string MedicationSigId { get; set; }
        public object Medid { get; set; }
        public string ProviderId { get; set; }
        public DateTime? RxWorkflowQueuedDateTime { get; set; }
        public string RxWorkflowStatusId { get; set; }
        public Guid? ServiceSiteId { get; set; }
        public string SupervisingProviderId { get; set; }
        public Guid VisitId { get; set; }
    }
}

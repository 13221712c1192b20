/*
 * A queue search filter: four boolean message-category switches and three Guid lists for messages,
 * patients and providers. Any of the lists may be null.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.RxWorkflow
{
    public class RxWorkflowQueueSearchDto
    {
        public bool ByChangeMessages { get; set; }
        public bool ByRefillMessages { get; set; }
        public bool ByUnassignedPrescriptions { get; set; }
        public bool ByUnsentPrescriptions { get; set; }
        public List<Guid> MessageIds { get; set; }
        public List<Guid> PatientIds { get; set; }
        public List<Guid> ProviderIds { get; set; }
    }
}

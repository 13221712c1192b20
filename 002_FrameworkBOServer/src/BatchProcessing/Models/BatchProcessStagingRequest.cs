/*
 * Carries a batch process uid, one detail row uid and an action name for staging.
 */
using System;

namespace FrameworkBO.Server.BatchProcessing.Models
{
    public class BatchProcessStagingRequest
    {
        public Guid BatchProcessUid { get; set; }
        public Guid BatchProcessDetailUid { get; set; }
        public string Action { get; set; }
    }
}

using System;

namespace cyviRix.FrameworkBO.Services.BatchProcessing.Models
{
    /// <summary>
    /// One detail of one batch process, and the stage action to run on it (BatchProcessService.StageByBatchProcessDetail).
    /// </summary>
    public class BatchProcessStagingRequest
    {
        public Guid BatchProcessUid { get; set; }
        public Guid BatchProcessDetailUid { get; set; }
        public string Action { get; set; }
    }
}

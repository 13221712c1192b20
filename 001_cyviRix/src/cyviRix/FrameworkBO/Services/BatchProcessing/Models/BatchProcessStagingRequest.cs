namespace cyviRix.FrameworkBO.Services.BatchProcessing.Models
{
    /// <summary>
    /// One detail of one batch process, and the stage action to run on it (BatchProcessService.StageByBatchProcessDetail):
    /// the server's request under the name the 001 handlers import, so it goes to the command factories as it is.
    /// </summary>
    public class BatchProcessStagingRequest : global::FrameworkBO.Server.BatchProcessing.Models.BatchProcessStagingRequest
    {
    }
}

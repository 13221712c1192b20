using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Pipeline;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models
{
    /// <summary>
    /// The command the batch process detail creation pipeline passes from step to step.
    /// </summary>
    public class BatchProcessDetailCreationPipelineCommand : IPipelineCommand
    {
    }
}

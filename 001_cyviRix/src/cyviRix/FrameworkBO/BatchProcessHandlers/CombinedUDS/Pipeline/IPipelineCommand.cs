namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Pipeline
{
    /// <summary>
    /// Marks the command object a pipeline's steps process.
    /// </summary>
    public interface IPipelineCommand
    {
    }
}

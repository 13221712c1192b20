using System.Collections.Generic;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Pipeline.Sequence
{
    /// <summary>
    /// Defines a builder that is able to produce pipeline instances on demand.
    /// </summary>
    /// <typeparam name="T">The type of the command data that the pipeline expects.</typeparam>
    /// <typeparam name="Tid">The type of the pipeline step keys.</typeparam>
    public interface IPipelineBuilder<in T, out Tid>
        where T : IPipelineCommand
    {
        /// <summary>
        /// Sequence pipelines return nothing; steps act by changing the command or through their
        /// side effects.
        /// </summary>
        IPipeline<T, Tid> Build();

        Tid[] StepsTypes { get; }

    }

    /// <summary>
    /// Defines a pipeline that processes some input data in order to produce some result data.
    /// </summary>
    /// <typeparam name="T">The type of the command data that the pipeline expects.</typeparam>
    /// <typeparam name="Tid"></typeparam>
    public interface IPipeline<in T, out Tid> where T : IPipelineCommand
    {
        void Execute(T command);
        /// <summary>
        /// Read-only view of the steps, so callers can inspect the sequence without changing it.
        /// </summary>
        IReadOnlyList<IStep<T, Tid>> Steps();
    }

    /// <summary>
    /// Defines a step that is to be run within a pipeline in order to process a command.
    /// </summary>
    /// <typeparam name="T">The type of the command object that is to be processed.</typeparam>
    /// <typeparam name="Tid"></typeparam>
    public interface IStep<in T, out Tid> where T : IPipelineCommand
    {
        /// <summary>
        /// Gets an Id for this individual step.
        /// </summary>
        Tid StepId { get; }

        /// <summary>
        /// Executes this step.
        /// </summary>
        /// <param name="command">The input command to process.</param>
        void Execute(T command);
    }
}

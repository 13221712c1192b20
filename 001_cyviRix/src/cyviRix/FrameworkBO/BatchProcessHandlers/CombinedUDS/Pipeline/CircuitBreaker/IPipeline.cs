using AppService.Frameworks.Validation;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Pipeline.CircuitBreaker
{
    /// <summary>
    /// Defines a builder that is able to produce pipeline instances on demand.
    /// </summary>
    /// <typeparam name="T">The type of the command data that the pipeline expects.</typeparam>
    /// <typeparam name="TResult">The type of the result data that the pipeline produces.</typeparam>
    /// <typeparam name="Tid">The type of the pipeline step keys.</typeparam>
    public interface IPipelineBuilder<in T, TResult, out Tid>
        where T : IPipelineCommand
    {
        /// <summary>
        /// Each Build call gives a pipeline made up of the steps keyed in StepsTypes.
        /// </summary>
        IPipeline<T, TResult> Build();

        Tid[] StepsTypes { get; }

    }

    /// <summary>
    /// Defines a pipeline that processes some input data in order to produce some result data.
    /// <para/>
    /// And <see cref="IPipeline{TInput, TOutput}"/> is an AND operation fo all pipes
    /// </summary>
    /// <typeparam name="T">The type of the command data that the pipeline expects.</typeparam>
    /// <typeparam name="TResult">The type of the result data that the pipeline produces.</typeparam>
    public interface IPipeline<in T, TResult>
    {
        /// <summary>
        /// Steps are combined with AND, so one step's failed result fails the whole CommandResult.
        /// </summary>
        CommandResult<TResult> Execute(T command);
    }

    /// <summary>
    /// Defines a step that is to be run within a pipeline in order to process a command.
    /// </summary>
    /// <typeparam name="T">The type of the command object that is to be processed.</typeparam>
    /// <typeparam name="TResult">The type of the result object that is produced.</typeparam>
    /// <typeparam name="Tid">The type of the unique id for this step.</typeparam>
    public interface IStep<in T, TResult, out Tid>
        where T : IPipelineCommand
    {
        /// <summary>
        /// Gets an Id for this individual step.
        /// </summary>
        Tid StepId { get; }

        /// <summary>
        /// Executes this step.
        /// </summary>
        /// <param name="command">The input command to process.</param>
        /// <returns>The result of executing this step.</returns>
        CommandResult<TResult> Execute(T command);
    }
}

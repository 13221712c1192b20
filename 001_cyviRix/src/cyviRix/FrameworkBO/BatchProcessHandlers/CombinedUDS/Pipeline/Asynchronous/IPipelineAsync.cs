using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Pipeline;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Pipeline.Asynchronous
{
    /// <summary>
    /// Defines a task that asynchronously processes a command in order to produce a result.
    /// </summary>
    /// <typeparam name="T">The type of the command data that the pipeline expects.</typeparam>
    public interface IPipelineAsync<in T>
    {
         /// <summary>
         /// T is contravariant, so a pipeline for a base command also accepts derived commands.
         /// </summary>
         Task ExecuteAsync(T command);
    }

    /// <summary>
    /// Defines a builder that is able to produce pipeline instances on demand.
    /// </summary>
    /// <typeparam name="T">The type of the command data that the pipeline expects.</typeparam>
    /// <typeparam name="Tid">The type of the pipeline step keys.</typeparam>
    public interface IPipelineAsyncBuilder<in T, out Tid>
        where T : IPipelineCommand
    {
        IPipelineAsync<T> Build();

        /// <summary>
        /// StepsTypes gives the step keys in the order the built pipeline uses.
        /// </summary>
        Tid[] StepsTypes { get; }
    }

    /// <summary>
    /// Defines a step that is to be run within a pipeline in order to process a command.
    /// </summary>
    /// <typeparam name="T">The type of the command object that is to be processed.</typeparam>
    /// <typeparam name="Tid">The type of the unique id for this step.</typeparam>
    public interface IStepAsync<in T, out Tid>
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
        Task ExecuteAsync(T command);
    }
}

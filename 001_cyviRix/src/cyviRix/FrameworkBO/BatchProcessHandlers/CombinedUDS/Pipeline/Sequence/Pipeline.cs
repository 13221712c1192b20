/*
 * Passes one command through a copied list of steps in list order, so each step sees what earlier
 * steps changed on it.
 */
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Pipeline.Sequence
{
    /// <summary>
    /// Runs its steps one after the other on the same command.
    /// </summary>
    public class Pipeline<T, Tid> : IPipeline<T, Tid> where T : IPipelineCommand
    {
        private readonly List<IStep<T, Tid>> steps;

        public Pipeline(IEnumerable<IStep<T, Tid>> steps)
        {
            this.steps = steps.ToList();
        }

        public void Execute(T command)
        {
            foreach (IStep<T, Tid> step in steps)
            {
                // No exception is caught, so a failing step stops the steps after it and its
                // exception reaches the caller.
                step.Execute(command);
            }
        }

        public IReadOnlyList<IStep<T, Tid>> Steps()
        {
            // This is a read-only view over the internal list, not a copy.
            return steps.AsReadOnly();
        }
    }
}

/*
 * Holds the creation steps it was given and builds a sequential Pipeline over them. It also
 * reports each step's StepId in the same order.
 */
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.BatchProcess;
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Models;
using cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Pipeline.Sequence;

namespace cyviRix.FrameworkBO.BatchProcessHandlers.CombinedUDS.Creation.Steps
{
    /// <summary>
    /// Builds the batch process detail creation pipeline from the creation steps the container holds, in their order.
    /// </summary>
    public class CreationPipelineBuilder : IPipelineBuilder<BatchProcessDetailCreationPipelineCommand, CombinedUdsReportTypeEnums>
    {
        private readonly List<IStep<BatchProcessDetailCreationPipelineCommand, CombinedUdsReportTypeEnums>> steps;

        public CreationPipelineBuilder(IEnumerable<IStep<BatchProcessDetailCreationPipelineCommand, CombinedUdsReportTypeEnums>> steps)
        {
            // The steps are copied to a list once, so their order is fixed at construction and the
            // source is enumerated only once.
            this.steps = steps.ToList();
        }

        public IPipeline<BatchProcessDetailCreationPipelineCommand, CombinedUdsReportTypeEnums> Build()
        {
            // Each Build returns a new Pipeline, but all of them share the same step instances.
            return new Pipeline<BatchProcessDetailCreationPipelineCommand, CombinedUdsReportTypeEnums>(steps);
        }

        public CombinedUdsReportTypeEnums[] StepsTypes { get { return steps.Select(s => s.StepId).ToArray(); } }
    }
}

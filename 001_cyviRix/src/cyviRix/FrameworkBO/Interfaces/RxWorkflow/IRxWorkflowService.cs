/*
 * Reads the Rx workflow queue and assigns unmatched workflow messages to patients, both scoped by
 * the authorized provider IDs that the caller passes.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.RxWorkflow;
using AppService.Frameworks.Validation;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces.RxWorkflow
{
    public interface IRxWorkflowService
    {
        CommandResult<IList<RxWorkflowQueueDto>> GetRxWorkflowQueue(ObjectContext objectContext, IEnumerable<Guid> authorizedProviderIds, RxWorkflowQueueSearchDto searchDto);

        /// <summary>
        /// Returns a single queue DTO, unlike the list returned by GetRxWorkflowQueue.
        /// </summary>
        CommandResult<RxWorkflowQueueDto> AssignWorkflowMessageToPatient(
            ObjectContext objectContext,
            IEnumerable<Guid> authorizedProviderIds,
            RxUnmatchedMessageAssignmentDto unmatchedMessageAssignment);
    }
}

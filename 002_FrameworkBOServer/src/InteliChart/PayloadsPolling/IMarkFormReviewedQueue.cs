/*
 * Declares queuing an UpdateAAMessageCommandDto within an object context.
 */
using AppService.Core.Models.Messages.Commands;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public interface IMarkFormReviewedQueue
    {
        void Queue(ObjectContext objectContext, UpdateAAMessageCommandDto commandDto);
    }
}

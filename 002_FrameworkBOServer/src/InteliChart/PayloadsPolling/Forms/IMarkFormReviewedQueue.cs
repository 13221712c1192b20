/*
 * Contract for queuing a form-reviewed step derived from an updated message command.
 */
using AppService.Core.Models.Messages.Commands;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling.Forms
{
    public interface IMarkFormReviewedQueue
    {
        void Queue(ObjectContext objectContext, UpdateAAMessageCommandDto commandDto);
    }
}

/*
 * Contract for queuing a mark-form-reviewed request within an object context.
 */
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling.Forms
{
    public interface IInteliChartMessageQueueService
    {
        void CreateMessageQueue(ObjectContext objectContext, Models.Forms.MarkFormReviewedDto markFormReviewedDto);
    }
}

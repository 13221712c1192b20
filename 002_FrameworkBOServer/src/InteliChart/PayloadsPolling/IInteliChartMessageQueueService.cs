/*
 * Declares creating a message queue entry for a form-reviewed DTO within an object context. It
 * returns nothing.
 */
using FrameworkBO.Server.InteliChart.Models.Forms;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public interface IInteliChartMessageQueueService
    {
        void CreateMessageQueue(ObjectContext objectContext,
            MarkFormReviewedDto markFormReviewedDto);
    }
}

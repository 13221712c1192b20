using Neo.Core;

using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    /// <summary>
    /// service in charge of either modfiying an existing message queue or creating a new message queue
    /// </summary>
    public interface IInteliChartMessageQueueService
    {
        /// <summary>
        /// Records the chart update action described by actionDetails in the message queue.
        /// </summary>
        void CreateMessageQueue(ObjectContext objectContext, SaveChartUpdateActionDetails actionDetails);
    }
}

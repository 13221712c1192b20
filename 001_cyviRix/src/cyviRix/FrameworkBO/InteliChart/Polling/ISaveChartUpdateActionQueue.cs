using Neo.Core;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    /// <summary>
    /// service is responsible for persisting and queueing the action taken recently on a cloud update
    /// responsible for updating the recent message queue pending status
    /// </summary>
    public interface ISaveChartUpdateActionQueue
    {
        /// <summary>
        /// Saves the action and queues it inside the given context, so it commits or fails together
        /// with the caller's other changes.
        /// </summary>
        void Queue(ObjectContext objectContext, SaveChartUpdateActionDetails updateActionDetails);
    }
}

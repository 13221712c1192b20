/*
 * Stores a chart update action as a background task. The action details are serialized to JSON and
 * enqueued under the task name SaveChartUpdateAction, and the caller's ObjectContext is saved
 * straight away.
 */
using cyviRix.FrameworkBO.InteliChart.ClientServices;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using Neo.Core;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.InteliChart.Polling;

public class InteliChartMessageQueueService : IInteliChartMessageQueueService
{
    private readonly IIcBackgroundTaskQueueService _queueService;

    public InteliChartMessageQueueService(IIcBackgroundTaskQueueService queueService)
    {
        _queueService = queueService;
    }

    public void CreateMessageQueue(ObjectContext objectContext, SaveChartUpdateActionDetails actionDetails)
    {
        // Null details or an empty EntityId is skipped quietly, so nothing is enqueued and nothing
        // is saved.
        if (actionDetails == null || string.IsNullOrEmpty(actionDetails.EntityId))
        {
            return;
        }

        var serializeActionDetails = JsonConvert.SerializeObject(actionDetails);
        _queueService.Enqueue(objectContext, "SaveChartUpdateAction", serializeActionDetails);
        // The save happens here rather than in the caller, right after the enqueue.
        objectContext.SaveChanges();
    }
}

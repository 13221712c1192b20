/*
 * Entry point that the history acknowledgment services use to queue a chart update action. It
 * writes a debug log line naming the message object id, then passes the details to
 * IInteliChartMessageQueueService, which serializes and stores them.
 */
using Neo.Core;
using cyviRix.FrameworkBO.ServerLogging;
using cyviRix.FrameworkBO.DravaTo.Models;

namespace cyviRix.FrameworkBO.InteliChart.Polling;

public class SaveChartUpdateActionQueue : ISaveChartUpdateActionQueue
{
    private readonly InteliChartLogger _logger;
    private readonly IInteliChartMessageQueueService _messageQueueService;

    public SaveChartUpdateActionQueue(InteliChartLogger logger, IInteliChartMessageQueueService inteliChartMessageQueueService)
    {
        _logger = logger;
        _messageQueueService = inteliChartMessageQueueService;
    }

    public void Queue(ObjectContext objectContext, SaveChartUpdateActionDetails updateActionDetails)
    {
        // The log line reads DiagnosticDetails.MessageObjectId, so updateActionDetails and its
        // DiagnosticDetails must be non-null before this runs.
        _logger.Instance().Debug($"SaveChartUpdateActionQueue for {updateActionDetails.DiagnosticDetails.MessageObjectId} pushed");
        _messageQueueService.CreateMessageQueue(objectContext, updateActionDetails);
    }
}

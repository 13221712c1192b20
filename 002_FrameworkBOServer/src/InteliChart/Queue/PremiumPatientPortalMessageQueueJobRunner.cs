/*
 * Runs one pass of the portal message queue job. It purges the message log first, then loads the
 * pending queue and sends each message through the chart update action in order, recording each
 * outcome on its row. An ordinary failure is recorded as a counted attempt, and the loop goes on.
 * An unavailable or unauthorized API is recorded without counting the attempt, then logged, and
 * the whole pass ends with a DeveloperException. Messages not yet reached stay unsent and are
 * picked up on a later run.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.ServerLogging;

namespace FrameworkBO.Server.InteliChart.Queue;

public class PremiumPatientPortalMessageQueueJobRunner : FrameworkBO.Server.Interfaces.InteliChart.IPremiumPatientPortalMessageQueueJobRunner
{
    private readonly Interfaces.IMessageQueueRepository _messageQueueRepository;
    private readonly FrameworkBO.Server.InteliChart.Interfaces.ISaveChartUpdateAction _saveChartUpdateAction;
    private readonly InteliChartLogger _logger;

    public PremiumPatientPortalMessageQueueJobRunner(Interfaces.IMessageQueueRepository messageQueueRepository,
      FrameworkBO.Server.InteliChart.Interfaces.ISaveChartUpdateAction saveChartUpdateAction, InteliChartLogger logger)
    {
        _messageQueueRepository = messageQueueRepository;
        _saveChartUpdateAction = saveChartUpdateAction;
        _logger = logger;
    }

    public void Run()
    {
        // The purge runs before the queue is read, so it happens even when nothing is pending or a
        // later send throws.
        _messageQueueRepository.PurgeMessageQueue();

        var messageQueues = _messageQueueRepository.GetQueue();

        foreach (var messageQueue in messageQueues)
        {
            _logger.Instance().Info("Start processing message " + messageQueue.EntityId);

            var result = _saveChartUpdateAction.Send(messageQueue);
            // The numeric HTTP status is stored as text, for example 503 becomes "503", and null
            // is stored when the result has no status.
            var statusCode = result.StatusCode.HasValue ? ((int)result.StatusCode).ToString() : null;

            // Result types with no case here, such as SuccessUnverified, leave the row unchanged,
            // so GetQueue returns it again on the next run.
            switch (result.SendResult)
            {
                // The attempt is not counted (false), because the outage is not the message's
                // fault and the row should stay eligible.
                case SendResponseResultType.TryAgainLater:
                    const string message = "Error: Premium Portal API is not available at this time. Unable to Send Payloads.";
                    _logger.Instance().Error(message);
                    _messageQueueRepository.UpdateMessageQueueFailure(
                        messageQueue.IcMessageQueueUid, statusCode,
                        "Try Again Later", result.RawReturn, false);
                    // Throwing leaves the foreach loop, so no later message in this pass is sent
                    // or updated.
                    throw new DeveloperException(message);
                case SendResponseResultType.NotAuthorized:
                    const string notAuthorizedMessage = "Error: Premium Portal API is not authorized. Unable to send Payloads";
                    _logger.Instance().Error(notAuthorizedMessage);
                    _messageQueueRepository.UpdateMessageQueueFailure(
                        messageQueue.IcMessageQueueUid, statusCode,
                        "Not Authorized", result.RawReturn, false);
                    throw new DeveloperException(notAuthorizedMessage);
                // This failure counts as an attempt, so after three counted failures the message
                // no longer comes back from GetQueue.
                case SendResponseResultType.Failure:
                    _messageQueueRepository.UpdateMessageQueueFailure(messageQueue.IcMessageQueueUid, statusCode, 
                        "Failure", result.RawReturn);
                    _logger.Instance().InfoFormat("Send Failure SaveChartUpdateAction Action: {0} Type: {1} EntityId: {2}",
                        messageQueue.Action, messageQueue.UpdateType, messageQueue.EntityId);
                    break;
                case SendResponseResultType.Success:
                    // The defaults "200" and "Success" are recorded instead of the status code the
                    // send returned.
                    _messageQueueRepository.UpdateMessageQueueSuccess(messageQueue.IcMessageQueueUid);
                    _logger.Instance().InfoFormat("Send Success SaveChartUpdateAction Action: {0} Type: {1} EntityId: {2}",
                        messageQueue.Action, messageQueue.UpdateType, messageQueue.EntityId);
                    break;
            }
        }
    }
}

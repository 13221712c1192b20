/*
 * Reports whether the SendGrid provider is reachable and configured, and lists its unsubscribe
 * group ids, by delegating to an event service and an unsubscribe group service. The connection
 * check and the response-system check both call the same event-service Get. The first looks only
 * at success, while the second also needs a non-empty Url in the returned content. Group
 * references are the keys of the unsubscribe group list's id map, turned into strings.
 */
using FrameworkBO.Server.Email.Interfaces;
using FrameworkBO.Server.Email.Providers.SendGrid.Interfaces;
using cyviRix.Framework.Reporting;
using System.Collections.Generic;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    public class SendGridEmailActivationService : IIEmailProviderActivationService
    {
        private readonly IUnsubscribeGroupService _unsubscribeGroupService;
        private readonly IEventService _sendGridEventService;

        public SendGridEmailActivationService(IEventService sendGridEventService,
                                              IUnsubscribeGroupService unsubscribeGroupService)
        {
            _sendGridEventService = sendGridEventService;
            _unsubscribeGroupService = unsubscribeGroupService;
        }

        public bool GetIsConnectionAvailable()
        {
            // Passes null as the workflow log, so this check is not attached to any caller's log.
            return _sendGridEventService.Get(null).Result.IsSuccess;
        }

        public Dictionary<string, string> Metadata { get { return new Dictionary<string, string> { { "Provider", "SendGrid" } }; } }

        public IEnumerable<string> GetUnsubscribeGroupReferences(WorkflowLog workflowLog = null)
        {
            var workflowLogInternal = WorkflowLog.Create($"{nameof(SendGridEmailActivationService)}.{nameof(GetUnsubscribeGroupReferences)}", workflowLog);
            var retVal = new List<string>();

            var unsubscribeGroupResult = _unsubscribeGroupService.GetList(workflowLogInternal);

            // A failed list call gives an empty list rather than null, so callers can enumerate
            // the result without a check.
            if (!unsubscribeGroupResult.Result.IsSuccess) { return retVal; }

            foreach (var idUnsubscribeGroup in unsubscribeGroupResult.Content.GetMapById())
            {
                // Keys of the id map are the group ids, so a group with id 123 becomes the string
                // "123".
                retVal.Add(idUnsubscribeGroup.Key.ToString());
            }

            return retVal;
        }

        public bool GetIsResponseSystemActivated(WorkflowLog workflowLog = null)
        {
            var workflowLogInternal = WorkflowLog.Create($"{nameof(SendGridEmailActivationService)}.{nameof(GetIsResponseSystemActivated)}", workflowLog);
            var result = _sendGridEventService.Get(workflowLogInternal);
            if (!result.Result.IsSuccess || result.Content == null)
            {
                return false;
            }

            // Content without a Url counts as not activated, even when the call itself succeeded.
            return !string.IsNullOrEmpty(result.Content.Url);
        }
    }
}

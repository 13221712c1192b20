/*
 * Turns an accepted or rejected social history update into a queued chart update action. Accept
 * and Reject both go through AcknowledgeSocialHistoryUpdate, which skips updates that have no
 * encrypted SocialHistoryId. Otherwise it builds SaveChartUpdateActionDetails of type
 * SocialHistory, with the DTO as namespace-free XML, and queues them through
 * ISaveChartUpdateActionQueue. Unlike the family and medical history services,
 * CreateIcTransactedIdentifierParameters here keys the entry by foreign object uid on the Patient
 * table, not by a delete-by uid.
 */
using System;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Framework.Xml;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    public class InteliChartSocialHistoryPollAcknowledgmentService : IInteliChartSocialHistoryPollAcknowledgmentService
    {
        private readonly ISaveChartUpdateActionQueue _saveChartUpdateActionQueue;

        public InteliChartSocialHistoryPollAcknowledgmentService(ISaveChartUpdateActionQueue saveChartUpdateActionQueue)
        {
            _saveChartUpdateActionQueue = saveChartUpdateActionQueue;
        }

        public void Reject(Neo.Core.ObjectContext objectContext, SocialHistoryUpdateDto socialHistoryUpdate, DiagnosticDetails diagnosticDetails)
        {
            AcknowledgeSocialHistoryUpdate(objectContext, socialHistoryUpdate, ChartUpdateAction.Reject, diagnosticDetails);
        }

        public void Accept(Neo.Core.ObjectContext objectContext, SocialHistoryUpdateDto socialHistoryUpdate, DiagnosticDetails diagnosticDetails)
        {
            AcknowledgeSocialHistoryUpdate(objectContext, socialHistoryUpdate, ChartUpdateAction.Accept, diagnosticDetails);
        }
        
        /// <summary>
        /// Returns one parameter for table Patient with ForeignObjectUid set to the argument and
        /// DeleteByObjectUid left as Guid.Empty, under the API name SaveSocialHistory.
        /// </summary>
        public IcTransactedIdentifierParameters CreateIcTransactedIdentifierParameters(Guid foreignObjectUid)
        {
            return IcTransactedIdentifierParameters.CreateWithForeignObjectUid("SaveSocialHistory", "Patient", foreignObjectUid);
        }

        private void AcknowledgeSocialHistoryUpdate(Neo.Core.ObjectContext objectContext, SocialHistoryUpdateDto socialHistoryUpdate, ChartUpdateAction updateAction, DiagnosticDetails diagnosticDetails)
        {
            // A null or empty encrypted id means the update is dropped without queueing;
            // socialHistoryUpdate and SocialHistoryId must be non-null, since both are
            // dereferenced first.
            if (string.IsNullOrEmpty(socialHistoryUpdate.SocialHistoryId.EncryptedValue))
            {
                return;
            }
            var updateActionDetails = CreateUpdateActionDetails(socialHistoryUpdate, updateAction, diagnosticDetails, socialHistoryUpdate.SocialHistoryId.EncryptedValue);
            QueueUpdateActionRequest(objectContext, updateActionDetails);

        }

        private SaveChartUpdateActionDetails CreateUpdateActionDetails(SocialHistoryUpdateDto socialHistoryUpdate, ChartUpdateAction updateAction, DiagnosticDetails diagnosticDetails, string entityId)
        {
            // The encrypted id is used unchanged as EntityId, which InteliChartMessageQueueService
            // also requires to be non-empty before it will enqueue.
            return new SaveChartUpdateActionDetails
            {
                Action = updateAction,
                UpdateType = ChartUpdateEntityType.SocialHistory,
                EntityId = entityId,
                UpdateContent = SerializeObject(socialHistoryUpdate),
                DiagnosticDetails = diagnosticDetails,
            };
        }

        private void QueueUpdateActionRequest(Neo.Core.ObjectContext objectContext, SaveChartUpdateActionDetails updateActionDetails)
        {
            _saveChartUpdateActionQueue.Queue(objectContext, updateActionDetails);
        }
        
        private string SerializeObject(SocialHistoryUpdateDto dto)
        {
            return dto == null ? null : dto.ToXElementWithoutNamespaces().ToString();
        }

    }
}

/*
 * Turns an accepted or rejected medical history update into a queued chart update action. Accept
 * and Reject differ only in the ChartUpdateAction they pass to AcknowledgeMedicalHistoryUpdate.
 * That method ignores updates that have no encrypted MedicalHistoryId. For the rest it builds
 * SaveChartUpdateActionDetails of type MedicalHistory, with the DTO serialized as namespace-free
 * XML, and gives them to the injected ISaveChartUpdateActionQueue.
 * CreateIcTransactedIdentifierParameters describes the transacted identifier entry for this API,
 * which is cleared by patient.
 */
using System;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    public class InteliChartMedicalHistoryPollAcknowledgmentService : IInteliChartMedicalHistoryPollAcknowledgmentService
    {
        private readonly ISaveChartUpdateActionQueue _saveChartUpdateActionQueue;

        public InteliChartMedicalHistoryPollAcknowledgmentService(ISaveChartUpdateActionQueue saveChartUpdateActionQueue)
        {
            _saveChartUpdateActionQueue = saveChartUpdateActionQueue;
        }


        public void Reject(Neo.Core.ObjectContext objectContext, MedicalHistoryUpdateDto medicalHistoryUpdate, DiagnosticDetails diagnosticDetails)
        {
            AcknowledgeMedicalHistoryUpdate(objectContext, medicalHistoryUpdate, ChartUpdateAction.Reject, diagnosticDetails);
        }

        public void Accept(Neo.Core.ObjectContext objectContext, MedicalHistoryUpdateDto medicalHistoryUpdate, DiagnosticDetails diagnosticDetails)
        {
            AcknowledgeMedicalHistoryUpdate(objectContext, medicalHistoryUpdate, ChartUpdateAction.Accept, diagnosticDetails);
        }
        
        /// <summary>
        /// Returns a single parameter for table PatientProblemDiagnosisHistory, with
        /// DeleteByObjectUid equal to patientUid and ForeignObjectUid equal to Guid.Empty, under
        /// the API name given here.
        /// </summary>
        public IcTransactedIdentifierParameters CreateIcTransactedIdentifierParameters(Guid patientUid)
        {
            return IcTransactedIdentifierParameters.CreateWithDeleteByObjectUid("SavlanleRialHistory", "PatientProblemDiagnosisHistory", patientUid);
        }

        private void AcknowledgeMedicalHistoryUpdate(Neo.Core.ObjectContext objectContext, MedicalHistoryUpdateDto medicalHistoryUpdate, ChartUpdateAction updateAction, DiagnosticDetails diagnosticDetails)
        {
            // Null or empty encrypted id means nothing is queued and no error is raised; the
            // update and its MedicalHistoryId must not be null, because both are read before this
            // check can return.
            if (string.IsNullOrEmpty(medicalHistoryUpdate.MedicalHistoryId.EncryptedValue))
            {
                return;
            }
            var updateActionDetails = CreateUpdateActionDetails(medicalHistoryUpdate, updateAction, diagnosticDetails, medicalHistoryUpdate.MedicalHistoryId.EncryptedValue);
            QueueUpdateActionRequest(objectContext, updateActionDetails);
        }

        private SaveChartUpdateActionDetails CreateUpdateActionDetails(MedicalHistoryUpdateDto medicalHistoryUpdate, ChartUpdateAction updateAction, DiagnosticDetails diagnosticDetails, string entityId)
        {
            // The encrypted id becomes EntityId as is; DiagnosticDetails is passed through, and
            // the queue reads its MessageObjectId for logging, so it should be set.
            return new SaveChartUpdateActionDetails
            {
                Action = updateAction,
                UpdateType = ChartUpdateEntityType.MedicalHistory,
                EntityId = entityId,
                UpdateContent = SerializeObject(medicalHistoryUpdate),
                DiagnosticDetails = diagnosticDetails,
            };
        }


        private void QueueUpdateActionRequest(Neo.Core.ObjectContext objectContext, SaveChartUpdateActionDetails updateActionDetails)
        {
            _saveChartUpdateActionQueue.Queue(objectContext, updateActionDetails);
        }

        /// <summary>
        /// Produces XML text without namespace declarations via ToXElementWithoutNamespaces; a null
        /// DTO yields null content.
        /// </summary>
        private string SerializeObject(MedicalHistoryUpdateDto dto)
        {
            return dto == null ? null : dto.ToXElementWithoutNamespaces().ToString();
        }
    }
}

/*
 * Turns an accepted or rejected family history update into a queued chart update action. Accept
 * and Reject both pass through AcknowledgeFamilyHistoryUpdate, which skips updates that have no
 * encrypted FamilyHistoryId. For the rest it builds SaveChartUpdateActionDetails, with the whole
 * update serialized as namespace-free XML, and hands them to the injected
 * ISaveChartUpdateActionQueue. That queue logs the action and passes it on to be stored as a
 * background task. CreateIcTransactedIdentifierParameters separately describes the transacted
 * identifier entry for this API, keyed for deletion by patient.
 */
using System;
using Neo.Core;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Framework.Xml;

namespace cyviRix.FrameworkBO.InteliChart.Polling;

public class InteliChartFamilyHistoryPollAcknowledgmentService : IInteliChartFamilyHistoryPollAcknowledgmentService
{
    private readonly ISaveChartUpdateActionQueue _saveChartUpdateActionQueue;

    public InteliChartFamilyHistoryPollAcknowledgmentService(ISaveChartUpdateActionQueue saveChartUpdateActionQueue)
    {
        _saveChartUpdateActionQueue = saveChartUpdateActionQueue;
    }

    public void Reject(ObjectContext objectContext, FamilyHistoryUpdateDto familyHistoryUpdate, DiagnosticDetails diagnosticDetails)
    {
        AcknowledgeFamilyHistoryUpdate(objectContext, familyHistoryUpdate, ChartUpdateAction.Reject, diagnosticDetails);
    }

    public void Accept(ObjectContext objectContext, FamilyHistoryUpdateDto familyHistoryUpdateDto, DiagnosticDetails diagnosticDetails)
    {
        AcknowledgeFamilyHistoryUpdate(objectContext, familyHistoryUpdateDto, ChartUpdateAction.Accept, diagnosticDetails);
    }
    
    /// <summary>
    /// Returns exactly one parameter, for table PatientFamilyHistoryDisease, with DeleteByObjectUid
    /// set to patientUid and ForeignObjectUid left as Guid.Empty, under the API name
    /// SaveFamilyHistory.
    /// </summary>
    public IcTransactedIdentifierParameters CreateIcTransactedIdentifierParameters(Guid patientUid)
    {
        return IcTransactedIdentifierParameters.CreateWithDeleteByObjectUid("SaveFamilyHistory", "PatientFamilyHistoryDisease", patientUid);
    }

    private void AcknowledgeFamilyHistoryUpdate(ObjectContext objectContext, FamilyHistoryUpdateDto familyHistoryUpdate, ChartUpdateAction updateAction, DiagnosticDetails diagnosticDetails)
    {
        // An update whose encrypted id is null or empty is dropped without queueing anything;
        // familyHistoryUpdate and its FamilyHistoryId must themselves be non-null, since both are
        // dereferenced here.
        if (string.IsNullOrEmpty(familyHistoryUpdate.FamilyHistoryId.EncryptedValue))
        {
            return;
        }
        var updateActionDetails = CreateUpdateActionDetails(familyHistoryUpdate, updateAction, diagnosticDetails, familyHistoryUpdate.FamilyHistoryId.EncryptedValue);
        QueueUpdateActionRequest(objectContext, updateActionDetails);

    }
    private SaveChartUpdateActionDetails CreateUpdateActionDetails(FamilyHistoryUpdateDto familyHistoryUpdate, ChartUpdateAction updateAction, DiagnosticDetails diagnosticDetails, string entityId)
    {
        // EntityId carries the encrypted id unchanged, and UpdateContent holds the full DTO as XML
        // text, so the queued action carries everything needed to replay the update.
        return new SaveChartUpdateActionDetails
        {
            Action = updateAction,
            UpdateType = ChartUpdateEntityType.FamilyHistory,
            EntityId = entityId,
            UpdateContent = SerializeObject(familyHistoryUpdate),
            DiagnosticDetails = diagnosticDetails,
        };
    }
    
    private void QueueUpdateActionRequest(ObjectContext objectContext, SaveChartUpdateActionDetails updateActionDetails)
    {
        _saveChartUpdateActionQueue.Queue(objectContext, updateActionDetails);
    }

    private string SerializeObject(FamilyHistoryUpdateDto dto)
    {
        return dto == null ? null : dto.ToXElementWithoutNamespaces().ToString();
    }

}

/*
 * Builds the prescription workflow queue for a set of authorized providers and lets an unmatched
 * refill or change request be assigned to a patient. Queue rows come from one stored-procedure
 * fetch and are split in two ways. Rows with a patient are grouped per patient. Rows with no
 * patient, or whose message was first received unmatched, are grouped per message. Each group
 * becomes one DTO with its item counts, oldest date and patient details. Both public methods store
 * their context in `_objectContext` before any grouping, because patient lookups during grouping
 * read that field rather than a parameter.
 */
using AppService.Core.Models.RxWorkflow;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces.RxWorkflow;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.RxWorkflow
{
    public class RxWorkflowService : IRxWorkflowService
    {
        #region Global Variables
        /// <summary>
        /// Maps the first row of a group to the group-level DTO; the item mapper below maps every
        /// row of the group to one item DTO.
        /// </summary>
        private readonly IAutoTypeMapper<ViewRxWorkflowQueue2, RxWorkflowQueueDto> _rxWorkflowQueueMapper;
        private readonly IAutoTypeMapper<ViewRxWorkflowQueue2, RxWorkflowQueueItemDto> _rxWorkflowQueueItemMapper;
        /// <summary>
        /// Shared state: set by each public entry point and read later by GetPatientInformation, so
        /// it must be assigned before GetQueuedItems runs.
        /// </summary>
        protected ObjectContext _objectContext;
        #endregion

        #region Constructor
        public RxWorkflowService(IAutoTypeMapper<ViewRxWorkflowQueue2, RxWorkflowQueueDto> rxWorkflowQueueMapper,
            IAutoTypeMapper<ViewRxWorkflowQueue2, RxWorkflowQueueItemDto> rxWorkflowQueueItemMapper)
        {
            _rxWorkflowQueueMapper = rxWorkflowQueueMapper;
            _rxWorkflowQueueItemMapper = rxWorkflowQueueItemMapper;
        }
        #endregion

        #region Implementation of IRxWorkflowService Interface
        public CommandResult<RxWorkflowQueueDto> AssignWorkflowMessageToPatient(ObjectContext oc, IEnumerable<Guid> authorizedProviderIds, RxUnmatchedMessageAssignmentDto unmatchedMessageAssignment)
        {
            _objectContext = oc;


            // The search targets only this message. Unassigned mode is on only when the requested
            // patient is Guid.Empty. The refill or change flag is switched on below once the
            // message type is known.
            var rxWorkflowQueueSearchCriteria = new RxWorkflowQueueSearchDto
            {
                ByChangeMessages = false,
                ByRefillMessages = false,
                ByUnassignedPrescriptions = unmatchedMessageAssignment.PatientUid == Guid.Empty,
                ByUnsentPrescriptions = false,
                PatientIds = new List<Guid>(),
                ProviderIds = new List<Guid>(),
                MessageIds = new List<Guid> { unmatchedMessageAssignment.MessageUid }
            };

            Message message = new MessageFactory(oc).FindObject(unmatchedMessageAssignment.MessageUid);

            // A missing message, or one with no parsed data, cannot be checked for its unmatched
            // state, so it fails here before anything is changed.
            if (message == null || message.MessageDataXML == null)
            {
                return CommandResult.Failure<RxWorkflowQueueDto>("Message is invalid");
            }

            bool isUnmatched = true;

            if (message is Message_Electronic_Rx_Change_Request messageChange)
            {
                // A change request qualifies if it has no patient yet or was flagged as originally
                // unmatched. An earlier assignment therefore does not block a later reassignment.
                isUnmatched = message.PersonUid == Guid.Empty || messageChange.MessageDataXML.IsRequestOriginallyUnmatched.GetValueOrDefault();

                if (!isUnmatched)
                {
                    return CommandResult.Failure<RxWorkflowQueueDto>("Change message is not an unmatched request.");
                }

                // Clears the patient-specific item data before the new patient is set, so the
                // request is worked up again for that patient.
                ResetUnmatchedMessageDataXml(messageChange.MessageDataXML);
                rxWorkflowQueueSearchCriteria.ByChangeMessages = true;

            }
            else if (message is Message_Rx_Refill_Request messageRefillRequest)
            {
                // Same qualifying rule as for change requests: no patient yet, or flagged as
                // originally unmatched.
                isUnmatched = message.PersonUid == Guid.Empty || messageRefillRequest.MessageDataXML.IsRequestOriginallyUnmatched.GetValueOrDefault();

                if (!isUnmatched)
                {
                    return CommandResult.Failure<RxWorkflowQueueDto>("Refill message is not an unmatched request.");
                }

                ResetUnmatchedMessageDataXml(messageRefillRequest.MessageDataXML);
                rxWorkflowQueueSearchCriteria.ByRefillMessages = true;
            }
            else
            {
                // Only change and refill requests can be assigned. Any other message type fails
                // without being modified.
                return CommandResult.Failure<RxWorkflowQueueDto>("Message is not change or refill");
            }

            // Assign patient after checking original data flags:
            message.PersonUid = unmatchedMessageAssignment.PatientUid;
            // Saves the new PersonUid and the reset data before the queue query, so the query
            // below sees the assigned state.
            oc.SaveChanges();
            // The search holds this message's id and no patient ids, so GetQueuedItems also
            // returns its per-message groups; the result is restricted to the caller's authorized
            // providers.
            IList<RxWorkflowQueueDto> rxWorkflowQueueDtoList = GetQueuedItems(oc, authorizedProviderIds.ToList(), rxWorkflowQueueSearchCriteria);

            // An empty result means the message is not visible in the caller's authorized queue.
            // The assignment has already been saved at this point.
            if (!rxWorkflowQueueDtoList.Any())
            {
                return CommandResult.Failure<RxWorkflowQueueDto>("Message is not in the authorized queue.");
            }

            // The first group is returned and is always flagged as originally unmatched, whichever
            // grouping produced it.
            rxWorkflowQueueDtoList[0].IsRequestOriginallyUnmatched = true;
            return CommandResult.Success(rxWorkflowQueueDtoList[0]);
        }

        /// <summary>
        /// Acts only when at least one change item exists. With a null or empty list, nothing is
        /// reset and the originally-unmatched flag is not set. SetChanged(true) is called on the
        /// data after the reset.
        /// </summary>
        private void ResetUnmatchedMessageDataXml(MessageChangeRxData messageChangeRxData)
        {
            if (messageChangeRxData.ChangeRxItems != null && messageChangeRxData.ChangeRxItems.Any())
            {
                // Patient notification contact details belong to the old patient context and are
                // cleared along with the items.
                messageChangeRxData.PatientRxNotificationPhoneNumber = string.Empty;
                messageChangeRxData.PatientRxNotificationSMSChecked = null;

                foreach (MessageChangeRxData.ChangeRxItem item in messageChangeRxData.ChangeRxItems)
                {
                    ResetUnmatched(item);
                }

                messageChangeRxData.IsRequestOriginallyUnmatched = true;
                messageChangeRxData.SetChanged(true);
            }
        }

        /// <summary>
        /// Clears medication matching, responses, authorizations and transaction identifiers on one
        /// item, so it must be rebuilt for the new patient.
        /// </summary>
        private void ResetUnmatched(MessageChangeRxData.ChangeRxItem changeRxItem)
        {
            // Reset the values that need to be reinitialized when assigning an unmatched message to a patient

            changeRxItem.medid = null;
            changeRxItem.RelPatientMedicationUid = Guid.Empty;
            changeRxItem.MedicationSIGUid = Guid.Empty;
            changeRxItem.RefillQuantity = null;
            changeRxItem.DAW = false;
            changeRxItem.CanAccept = false;
            changeRxItem.Warnings = new List<string>();
            changeRxItem.RelVisitMedicationUid = Guid.Empty;
            changeRxItem.IsDenyGenericAcceptWithChanges = false;
            changeRxItem.IsDenyWithNewProviderChange = false;
            changeRxItem.RxAuthorizations = new List<cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script.RxAuthorization>();
            changeRxItem.VisitPrescription = null;
            changeRxItem.ServiceSiteUid = Guid.Empty;
            changeRxItem.AcceptChangeRequest = null;
            changeRxItem.AcceptChangeRequestIndex = null;
            changeRxItem.eRxMessageDenyReasonUid = Guid.Empty;
            changeRxItem.ResponseComment = null;
            changeRxItem.RFSMessageID = null;
            changeRxItem.PMBCMessageID = null;
            changeRxItem.SpecialtySureScriptsDownloadDateTime = null;
            changeRxItem.ConnectiveRxTransactionID = null;
        }

        /// <summary>
        /// Refill counterpart of the change-data reset. It also runs only when refill items exist,
        /// and it additionally clears the phone number, phone type and phone type id.
        /// </summary>
        private void ResetUnmatchedMessageDataXml(MessageRxRefillData messageRefillRequest)
        {
            if (messageRefillRequest.RxRefillItems != null && messageRefillRequest.RxRefillItems.Any())
            {
                messageRefillRequest.PhoneNumber = string.Empty;
                messageRefillRequest.PhoneType = string.Empty;
                messageRefillRequest.PhoneTypeUid = Guid.Empty;
                messageRefillRequest.PatientRxNotificationPhoneNumber = null;
                messageRefillRequest.PatientRxNotificationSMSChecked = null;

                foreach (MessageRxRefillData.RxRefillItem item in messageRefillRequest.RxRefillItems)
                {
                    ResetUnmatched(item);
                }

                messageRefillRequest.IsRequestOriginallyUnmatched = true;
                messageRefillRequest.SetChanged(true);
            }
        }

        /// <summary>
        /// Clears the same kind of per-item state as the change version, plus IsInitialized and the
        /// refill-specific deny and accept flags.
        /// </summary>
        private void ResetUnmatched(MessageRxRefillData.RxRefillItem rxRefillItem)
        {
            // Reset the values that need to be reinitialized when assigning an unmatched message to a patient

            rxRefillItem.medid = null;
            rxRefillItem.MedicationSIGUid = Guid.Empty;
            rxRefillItem.RefillQuantity = null;
            rxRefillItem.DAW = false;
            rxRefillItem.CanAccept = false;
            rxRefillItem.Warnings = new List<string>();
            rxRefillItem.RelVisitMedicationUid = Guid.Empty;
            rxRefillItem.IsNonElectronicAcceptResponse = false;
            rxRefillItem.IsDenyWithNewForIllegalEPCSReplace = false;
            rxRefillItem.IsDenyWithNewProviderChange = false;
            rxRefillItem.VisitPrescription = null;
            rxRefillItem.IsInitialized = false;
            rxRefillItem.ServiceSiteUid = Guid.Empty;
            rxRefillItem.AcceptRefillRequest = null;
            rxRefillItem.AcceptRefillRequestIndex = null;
            rxRefillItem.eRxMessageDenyReasonUid = Guid.Empty;
            rxRefillItem.ResponseComment = null;
            rxRefillItem.RFSMessageID = null;
            rxRefillItem.PMBCMessageID = null;
            rxRefillItem.SpecialtySureScriptsDownloadDateTime = null;
            rxRefillItem.ConnectiveRxTransactionID = null;

            // The patient medication link is kept for non-electronic sources (NonElectronic and
            // NonElectronicWithoutSend) and cleared for every other source.
            if (rxRefillItem.RefillRequestSource != MessageRxRefillData.RequestSource.NonElectronic && rxRefillItem.RefillRequestSource != MessageRxRefillData.RequestSource.NonElectronicWithoutSend)
            {
                rxRefillItem.RelPatientMedicationUid = Guid.Empty;
            }
        }

        /// <summary>
        /// Public queue entry point. It sets the shared context first, then copies the sorted
        /// result into a new list.
        /// </summary>
        public CommandResult<IList<RxWorkflowQueueDto>> GetRxWorkflowQueue(ObjectContext objectContext, IEnumerable<Guid> authorizedProviderIds, RxWorkflowQueueSearchDto searchDto)
        {
            _objectContext = objectContext;
            IList<RxWorkflowQueueDto> queueItems = GetQueuedItems(objectContext, authorizedProviderIds, searchDto);

            return CommandResult.Success(queueItems.ToList() as IList<RxWorkflowQueueDto>);
        }

        /// <summary>
        /// Patient groups are always built. Message groups are added only when no patient filter is
        /// given and the search asks for unassigned items, sets no type flag at all, or names
        /// message ids. For example, with all flags false and no patient ids, two rows for patient
        /// A plus one row with an empty PatientUid give two DTOs: A with two items, and one flagged
        /// message group.
        /// </summary>
        private IList<RxWorkflowQueueDto> GetQueuedItems(ObjectContext objectContext, IEnumerable<Guid> authorizedProviderIds, RxWorkflowQueueSearchDto searchDto)
        {
            IEnumerable<ViewRxWorkflowQueue2> rxWorkflowQueueList = GetViewRxWorkflowQueueList(objectContext, authorizedProviderIds.ToList(), searchDto);
            IList<RxWorkflowQueueDto> rxWorkFlowQueue = GroupQueuedItemsByPatient(rxWorkflowQueueList);

            if (searchDto.PatientIds == null || !searchDto.PatientIds.Any())
            {
                //search for unmatched, unless searching by PatientTab
                if (searchDto.ByUnassignedPrescriptions
                    || (!searchDto.ByUnsentPrescriptions
                        && !searchDto.ByRefillMessages
                        && !searchDto.ByChangeMessages)
                    || (searchDto.MessageIds != null && searchDto.MessageIds.Any()))
                {
                    IList<RxWorkflowQueueDto> unmatchedRequests = GroupQueuedItemsByMessage(rxWorkflowQueueList);

                    if (unmatchedRequests.Any())
                    {
                        foreach (RxWorkflowQueueDto unmatchedRequest in unmatchedRequests)
                        {
                            unmatchedRequest.IsRequestOriginallyUnmatched = true;
                            rxWorkFlowQueue.Add(unmatchedRequest);
                        }
                    }
                }
            }

            // Patient and message groups are merged and sorted by each group's oldest queued date,
            // taken from its first item.
            return rxWorkFlowQueue.OrderBy(x => x.OldestRxWorkflowQueuedDateTime).ToList();
        }

        /// <summary>
        /// Turns the search into comma-joined parameter strings for the procedure. Any empty or
        /// null list becomes a null parameter rather than an empty string.
        /// </summary>
        private IEnumerable<ViewRxWorkflowQueue2> GetViewRxWorkflowQueueList(ObjectContext objectContext, List<Guid> authorizedProviderIds, RxWorkflowQueueSearchDto searchDto)
        {
            // Empty Guids are dropped from the patient filter. When PatientIds is null, patientIds
            // stays null and the parameter is sent as null.
            IEnumerable<Guid> patientIds = searchDto.PatientIds?.Where(x => x != Guid.Empty);
            List<Guid> uids = searchDto.MessageIds;
            List<int> foreignKeyIndexes = new List<int>();

            // Each type flag adds one queue-type index. With refill and change both set, the
            // parameter is the two indexes joined by a comma.
            if (searchDto.ByUnsentPrescriptions)
            {
                foreignKeyIndexes.Add((int)ViewRxWorkflowQueue2.QueueType.UnsentPrescription);
            }

            if (searchDto.ByRefillMessages)
            {
                foreignKeyIndexes.Add((int)ViewRxWorkflowQueue2.QueueType.RefillRequest);
            }

            if (searchDto.ByChangeMessages)
            {
                foreignKeyIndexes.Add((int)ViewRxWorkflowQueue2.QueueType.ChangePrescription);
            }

            bool unassigned = searchDto.ByUnassignedPrescriptions;
            ViewRxWorkflowQueue2Factory factory2 = new ViewRxWorkflowQueue2Factory(objectContext);

            IEntityObjectList<ViewRxWorkflowQueue2> rxWorkflowQueueList = factory2.FetchEntityList(
                "LoadViewRxWorkflowQueue2",
                "@ForeignKeyIndexes", foreignKeyIndexes != null && foreignKeyIndexes.Any() ? string.Join(",", foreignKeyIndexes) : null,
                "@ProviderUids", authorizedProviderIds != null && authorizedProviderIds.Any() ? string.Join(",", authorizedProviderIds) : null,
                "@PatientUids", patientIds != null && patientIds.Any() ? string.Join(",", patientIds) : null,
                "@Uids", uids != null && uids.Any() ? string.Join(",", uids) : null,
                "@Unassigned", unassigned);

            return rxWorkflowQueueList.ToList();
        }

        /// <summary>
        /// Excludes rows with no patient and rows whose message was originally unmatched; those
        /// rows go to the message grouping instead.
        /// </summary>
        private IList<RxWorkflowQueueDto> GroupQueuedItemsByPatient(IEnumerable<ViewRxWorkflowQueue2> queuedItems)
        {
            return queuedItems
                .Where(x => x.PatientUid != Guid.Empty && !IsRequestOriginallyUnmatched(x))
                .GroupBy(x => x.PatientUid, x => x, CreateRxWorkflowQueueDtoGroup)
                .ToList();
        }

        /// <summary>
        /// The exact complement of the patient filter, so each row lands in exactly one of the two
        /// groupings. Grouping is by message Uid.
        /// </summary>
        private IList<RxWorkflowQueueDto> GroupQueuedItemsByMessage(IEnumerable<ViewRxWorkflowQueue2> queuedItems)
        {
            return queuedItems
                .Where(x => x.PatientUid == Guid.Empty || IsRequestOriginallyUnmatched(x))
                .GroupBy(x => x.Uid, x => x, CreateRxWorkflowQueueDtoGroup)
                .ToList();
        }

        /// <summary>
        /// Unsent prescriptions are never treated as unmatched. For other rows the message is
        /// loaded once per row through the row's own context, and its stored flag is read,
        /// defaulting to false when unset.
        /// </summary>
        private bool IsRequestOriginallyUnmatched(ViewRxWorkflowQueue2 queuedItem)
        {
            if (queuedItem.ForeignKeyIndex == (int)ViewRxWorkflowQueue2.QueueType.UnsentPrescription)
            {
                return false;
            }

            Message originalMessage = new MessageFactory(queuedItem.Context).FindObject(queuedItem.Uid);

            if (originalMessage is Message_Electronic_Rx_Change_Request changeRequest)
            {
                return changeRequest.MessageDataXML.IsRequestOriginallyUnmatched.GetValueOrDefault();
            }
            else if (originalMessage is Message_Rx_Refill_Request refillRequest)
            {
                return refillRequest.MessageDataXML.IsRequestOriginallyUnmatched.GetValueOrDefault();
            }

            return false;
        }

        /// <summary>
        /// Group-level fields come from the first row. Counts and flags are computed over every
        /// row: for three items with two ready to prescribe, the totals are 3 and 2. GroupBy never
        /// yields an empty group, so indexing item zero is valid.
        /// </summary>
        private RxWorkflowQueueDto CreateRxWorkflowQueueDtoGroup(Guid key, IEnumerable<ViewRxWorkflowQueue2> group)
        {
            List<ViewRxWorkflowQueue2> grouped = group.ToList();
            ViewRxWorkflowQueue2 firstQueueItem = grouped.FirstOrDefault();
            RxWorkflowQueueDto rxWorkflowQueue = _rxWorkflowQueueMapper.Map(firstQueueItem);

            foreach (ViewRxWorkflowQueue2 queueItem in grouped)
            {
                rxWorkflowQueue.RxWorkflowQueueItems.Add(_rxWorkflowQueueItemMapper.Map(queueItem));
            }

            rxWorkflowQueue.TotalNumberOfPrescriptions = rxWorkflowQueue.RxWorkflowQueueItems.Count;
            int totalNumberOfPrescriptionsReadyToPrescribe = 0;

            foreach (RxWorkflowQueueItemDto queuedRx in rxWorkflowQueue.RxWorkflowQueueItems)
            {
                if (queuedRx.IsReadyToPrescribe)
                {
                    totalNumberOfPrescriptionsReadyToPrescribe++;
                }
            }

            rxWorkflowQueue.TotalNumberOfPrescriptionsReadyToPrescribe = totalNumberOfPrescriptionsReadyToPrescribe;
            rxWorkflowQueue.OldestRxWorkflowQueuedDateTime = rxWorkflowQueue.RxWorkflowQueueItems[0].RxWorkflowQueuedDateTime;
            // The group is marked EPCS when any of its items is EPCS.
            rxWorkflowQueue.ContainsEPCSItems = rxWorkflowQueue.RxWorkflowQueueItems.Find(x => x.IsEPCS) != null;

            string patientAge = string.Empty,
                patientDisplayName = string.Empty;

            // Groups without a patient id keep an empty age and display name.
            if (rxWorkflowQueue.PatientId.HasValue)
            {
                GetPatientInformation(rxWorkflowQueue.PatientId.Value, ref patientAge, ref patientDisplayName);
            }

            rxWorkflowQueue.PatientAge = patientAge;
            rxWorkflowQueue.PatientDisplayName = patientDisplayName;

            return rxWorkflowQueue;
        }

        /// <summary>
        /// Looks the patient up through the shared _objectContext. An unknown patient leaves both
        /// values empty; otherwise the name gets the suffix appended after a space when one exists.
        /// </summary>
        private void GetPatientInformation(Guid patientId, ref string patientAge, ref string patientDisplayName)
        {
            if (patientDisplayName == null)
            {
                throw new ArgumentNullException(nameof(patientDisplayName));
            }

            if (patientDisplayName == null)
            {
                throw new ArgumentNullException(nameof(patientDisplayName));
            }

            patientAge = string.Empty;
            patientDisplayName = string.Empty;
            Person person = new PersonFactory(_objectContext).FindObject(patientId);

            if (person == null)
            {
                return;
            }

            patientAge = person.Age;
            patientDisplayName = person.FullName;

            if (!string.IsNullOrEmpty(person.Suffix))
            {
                patientDisplayName += " " + person.Suffix;
            }
        }
        #endregion
    }
}

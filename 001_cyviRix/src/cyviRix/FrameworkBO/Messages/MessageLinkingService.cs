/*
 * Removes and adds links between a message's attachment group rows and orders, referrals and
 * provider relationships. UnlinkNoLongerLinkedItems reads the groups currently linked through
 * ILinkedOrdersService, blanks on copies each link uid missing from the caller's list, and then
 * clears those uids on the stored rows, deleting a row once all three are empty unless it is the
 * message's own row. LinkUnlinkedItems walks a list of outstanding-order uids and attaches each to
 * a group row, reusing the passed row for the first uid and creating new rows for the rest. It
 * also updates the linked order or referral, for example its status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces.Messages;

namespace cyviRix.FrameworkBO.Messages
{
    /// <summary>
    /// Holds only the injected linked-orders service, so one instance can be reused across
    /// contexts; every database call goes through the ObjectContext passed to each method.
    /// </summary>
    public class MessageLinkingService : IMessageLinkingService
    {
        /// <summary>
        /// Source of the rows currently linked to an attachment group; only GetLinkedItems reads
        /// it.
        /// </summary>
        private readonly ILinkedOrdersService _linkedOrderService;

        public MessageLinkingService(ILinkedOrdersService linkedOrderService)
        {
            _linkedOrderService = linkedOrderService;
        }

        /// <summary>
        /// Keeps only those links whose uid appears in toAddLinkingList. The list is matched
        /// against all three link kinds at once, so a uid counts wherever it appears. Changes are
        /// made on entities in objectContext; nothing here saves them.
        /// </summary>
        public void UnlinkNoLongerLinkedItems(ObjectContext objectContext, RelAttachmentGroup rag, IList<Guid> toAddLinkingList)
        {
            if (rag == null)
            {
                throw new ArgumentNullException("rag");
            }

            // A null list means no change at all, whereas an empty list is not caught here and
            // ends with every link cleared.
            if (toAddLinkingList == null)
            {
                return; 
            }

            // Rows are looked up by the group's AttachmentGroupUid, so sibling rows created by
            // LinkUnlinkedItems are included alongside rag itself.
            var linkedItems = GetLinkedItems(objectContext, rag);
            if (linkedItems.Count == 0)
            {
                return;
            }

            // Each returned item carries the row's uid plus only the link uids that are still
            // wanted; the others are Guid.Empty.
            var filteredItems = FilterItemsNoLongerLinked(toAddLinkingList, linkedItems);
            foreach (var item in filteredItems)
            {
                RemoveLinkingIfRequired(objectContext, rag.RelAttachmentGroupUid, item);
            }
        }

        /// <summary>
        /// Copies the linked-order rows into LinkedItemData so later steps work on plain values
        /// rather than on the service's objects.
        /// </summary>
        private List<LinkedItemData> GetLinkedItems(ObjectContext objectContext, RelAttachmentGroup rag)
        {
            var linkedOrders = _linkedOrderService.GetLinkedOrders(objectContext, rag.AttachmentGroupUid);
            if (linkedOrders.Count == 0)
            {
                return new List<LinkedItemData>();
            }

            var linkedItems = linkedOrders.Select(item => new LinkedItemData
            {
                RelAttachmentGroupUid = item.RelAttachmentGroupUid,
                ObservationOrderUid = item.ObservationOrderUid,
                PatientReferralUid = item.PatientReferralUid,
                PatientProviderRelationshipUid = item.PatientProviderRelationshipUid
            }).ToList();

            return linkedItems;
        }

        /// <summary>
        /// Plain snapshot of one linked row as read from the linked-orders service.
        /// </summary>
        class LinkedItemData
        {
            public Guid RelAttachmentGroupUid = Guid.Empty;
            public Guid ObservationOrderUid = Guid.Empty;
            public Guid PatientReferralUid = Guid.Empty;
            public Guid PatientProviderRelationshipUid = Guid.Empty;
        }

        /// <summary>
        /// Same fields as LinkedItemData; FilterItemsNoLongerLinked copies into this type so the
        /// blanking in FilterCurrentList changes copies and leaves the snapshot list untouched.
        /// </summary>
        class LinkedRagDetails
        {
            public Guid RelAttachmentGroupUid = Guid.Empty;
            public Guid ObservationOrderUid = Guid.Empty;
            public Guid PatientReferralUid = Guid.Empty;
            public Guid PatientProviderRelationshipUid = Guid.Empty;
        }

        /// <summary>
        /// Returns copies of currentList in which any link uid that is absent from itemsToLink has
        /// been set to Guid.Empty.
        /// </summary>
        private static List<LinkedRagDetails> FilterItemsNoLongerLinked(IList<Guid> itemsToLink, List<LinkedItemData> currentList)
        {
            var filteredItems = currentList.Select(item => new LinkedRagDetails
            {
                RelAttachmentGroupUid = item.RelAttachmentGroupUid,
                ObservationOrderUid = item.ObservationOrderUid,
                PatientReferralUid = item.PatientReferralUid,
                PatientProviderRelationshipUid = item.PatientProviderRelationshipUid
            }).ToList();
            
            FilterCurrentList(itemsToLink, filteredItems);

            return filteredItems;
        }

        /// <summary>
        /// Blanks, in place, each of the three link uids not found in fromList. Example: with
        /// fromList {A}, an item with order A and referral B keeps order A and gets referral
        /// Guid.Empty. A link that is already Guid.Empty stays empty unless fromList contains
        /// Guid.Empty.
        /// </summary>
        private static void FilterCurrentList(IList<Guid> fromList, List<LinkedRagDetails> currentList)
        {
            var itemsToLinkHashset = new HashSet<Guid>(fromList);
            foreach (var item in currentList)
            {
                if (!itemsToLinkHashset.Contains(item.ObservationOrderUid)) 
                    item.ObservationOrderUid = Guid.Empty;

                if (!itemsToLinkHashset.Contains(item.PatientReferralUid)) 
                    item.PatientReferralUid = Guid.Empty;

                if (!itemsToLinkHashset.Contains(item.PatientProviderRelationshipUid)) 
                    item.PatientProviderRelationshipUid = Guid.Empty;
            }
        }

        /// <summary>
        /// Reloads the stored row by its uid, clears the links that the filtered item dropped, and
        /// deletes the row when nothing remains linked. A row that can't be found is skipped
        /// silently.
        /// </summary>
        private static void RemoveLinkingIfRequired(ObjectContext objectContext, Guid messageRagUid, LinkedRagDetails filteredItem)
        {
            var ragToUnlink = new RelAttachmentGroupFactory(objectContext).FindFirst("RelAttachmentGroupUid = {0}", filteredItem.RelAttachmentGroupUid);
            if (ragToUnlink == null)
            {
                return;
            }

            // Clearing must happen before the emptiness check below, so that this call's removals
            // count.
            ClearLikableUidsIfLinkingRemoved(ragToUnlink, filteredItem);

            // True when the stored row is the message's own group row; that row is kept even when
            // all its links are empty, and only other rows are deleted.
            var doesntContainMessageRagUid = ragToUnlink.RelAttachmentGroupUid == messageRagUid;
            var allLinkingUidsAreEmpty = ragToUnlink.ObservationOrderUid == Guid.Empty &&
                                         ragToUnlink.PatientReferralUid == Guid.Empty &&
                                         ragToUnlink.PatientProviderRelationshipUid == Guid.Empty;
            if (!doesntContainMessageRagUid && allLinkingUidsAreEmpty)
            {
                ragToUnlink.Delete();
            }
        }

        /// <summary>
        /// Only clears links and never sets one: a stored uid is overwritten only when the filtered
        /// value is Guid.Empty and differs. Example: stored referral B with filtered Guid.Empty
        /// becomes Guid.Empty; stored B with filtered B is left alone.
        /// </summary>
        private static void ClearLikableUidsIfLinkingRemoved(RelAttachmentGroup ragToUnlink, LinkedRagDetails filteredItem)
        {
            if (ragToUnlink.ObservationOrderUid != filteredItem.ObservationOrderUid &&
                filteredItem.ObservationOrderUid == Guid.Empty)
            {
                ragToUnlink.ObservationOrderUid = filteredItem.ObservationOrderUid;
            }

            if (ragToUnlink.PatientReferralUid != filteredItem.PatientReferralUid &&
                filteredItem.PatientReferralUid == Guid.Empty)
            {
                ragToUnlink.PatientReferralUid = filteredItem.PatientReferralUid;
            }

            if (ragToUnlink.PatientProviderRelationshipUid != filteredItem.PatientProviderRelationshipUid &&
                filteredItem.PatientProviderRelationshipUid == Guid.Empty)
            {
                ragToUnlink.PatientProviderRelationshipUid = filteredItem.PatientProviderRelationshipUid;
            }
        }

        /// <summary>
        /// For each outstanding-order uid, picks a group row and lets ProcessOutstandingOrder fill
        /// in its links from the ViewOutstandingOrders record. An empty list does nothing, because
        /// the loop body, and so the index into the list, is never reached.
        /// </summary>
        public void LinkUnlinkedItems(ObjectContext objectContext, Guid attachmentTypeUid, RelAttachmentGroup rag, IList<Guid> outstandingOrdersToResult)
        {
            if (rag == null)
            {
                throw new ArgumentNullException("rag", "RelAttachmentGroup is required");
            }

            foreach (var outstandingOrderUid in outstandingOrdersToResult)
            {
                // The first uid reuses rag and each later uid gets a new row sharing rag's
                // AttachmentGroupUid and PersonUid. The test compares values, so a later duplicate
                // of the first uid also reuses rag.
                var ragMulti = GetOrCreateRelAttachmentGroup(objectContext, rag, outstandingOrderUid == outstandingOrdersToResult[0]);

                var viewOutstandingOrders = new ViewOutstandingOrdersFactory(objectContext).FindObject(outstandingOrderUid);

                if (viewOutstandingOrders != null)
                {   
                    ProcessOutstandingOrder(objectContext, attachmentTypeUid, ragMulti, viewOutstandingOrders);
                }
            }
        }

        /// <summary>
        /// Returns rag unchanged for the first order; otherwise creates a new row in objectContext
        /// that copies only the group and person uids from rag.
        /// </summary>
        private RelAttachmentGroup GetOrCreateRelAttachmentGroup(ObjectContext objectContext, RelAttachmentGroup rag, bool isFirstOrder)
        {
            if (isFirstOrder)
            {
                return rag; 
            }

            var ragMulti = new RelAttachmentGroupFactory(objectContext).CreateObject();
            ragMulti.AttachmentGroupUid = rag.AttachmentGroupUid;
            ragMulti.PersonUid = rag.PersonUid;

            return ragMulti;
        }

        /// <summary>
        /// Dispatches on ForeignKeyIndex: 1 goes to observation orders, 2 and 3 to referrals, 4 to
        /// provider relationships. Any other value leaves the row unlinked.
        /// </summary>
        private void ProcessOutstandingOrder(ObjectContext objectContext, Guid attachmentTypeUid, RelAttachmentGroup ragMulti, ViewOutstandingOrders viewOutstandingOrders)
        {
            switch (viewOutstandingOrders.ForeignKeyIndex)
            {
                case 1: // Observation Order

                    ProcessObservationOrder(objectContext, attachmentTypeUid, ragMulti, viewOutstandingOrders.Uid);
                    break;

                case 2: // Inbound Patient Referral
                case 3: // Outbound Patient Referral

                    ProcessPatientReferral(objectContext, ragMulti, viewOutstandingOrders);
                    break;

                case 4: // Patient Provider Relationship

                    ProcessPatientProviderRelationship(objectContext, ragMulti, viewOutstandingOrders.Uid);
                    break;
            }
        }

        /// <summary>
        /// Links the row to the observation order and its visit, then updates the order.
        /// ResultStatusID is raised to 7 only when lower, so 3 becomes 7 and 9 stays 9. The case
        /// phase is copied from the visit's patient case only when the order has none and both the
        /// visit and case uids are set. ResultDateTime is set to now only when it is null in the
        /// database, and the attachment type only when a non-empty uid is passed.
        /// </summary>
        private void ProcessObservationOrder(ObjectContext objectContext, Guid attachmentTypeUid,
            RelAttachmentGroup ragMulti, Guid orderUid)
        {
            var observationOrder = new ObservationOrderFactory(objectContext).FindObject(orderUid);
            if (observationOrder == null)
            {
                return; 
            }

            // Set the necessary foreign keys on `ObservationOrder`:
            ragMulti.ObservationOrderUid = observationOrder.ObservationOrderUid;
            ragMulti.VisitUid = observationOrder.VisitUid;

            // Set the status when a `Message` is linked to an `ObservationOrder`:
            if (observationOrder.ResultStatusID < 7) 
                observationOrder.ResultStatusID = 7;

            // Set the `CaseTypePhaseUid` when a `Message` is linked to an `ObservationOrder`:
            if (observationOrder.CaseTypePhaseUid == Guid.Empty && observationOrder.VisitUid != Guid.Empty &&
                observationOrder.Visit.PatientCaseUid != Guid.Empty)
                observationOrder.CaseTypePhaseUid = observationOrder.Visit.PatientCase.CaseTypePhaseUid;

            // Set the `ResultDateTime` when a `Message` is linked to an `ObservationOrder`:
            if (observationOrder.IsDBNullValue("ResultDateTime"))
                observationOrder.ResultDateTime = DateTime.Now;

            // Set the `AttachmentTypeUid` when a `Message` is linked to an `ObservationOrder`:
            if (attachmentTypeUid != Guid.Empty)
                observationOrder.AttachmentTypeUid = attachmentTypeUid;
        }

        /// <summary>
        /// Sets both the relationship and referral uids on the row from the referral record, for
        /// inbound and outbound referrals alike.
        /// </summary>
        private void ProcessPatientReferral(ObjectContext objectContext, RelAttachmentGroup ragMulti,
            ViewOutstandingOrders viewOutstandingOrders)
        {
            var patientReferral = new PatientReferralFactory(objectContext).FindObject(viewOutstandingOrders.Uid);
            if (patientReferral == null)
            {
                return; 
            }

            ragMulti.PatientProviderRelationshipUid = patientReferral.PatientProviderRelationshipUid;
            ragMulti.PatientReferralUid = patientReferral.PatientReferralUid;

            // Set the `ReferralTrackingStatusUid` when a `Message` is linked to an `PatientReferral` which is an `InBoundReferral`:
            if (viewOutstandingOrders.ForeignKeyIndex == 2) // Inbound Patient Referral
            {
                // Only inbound referrals (index 2) are moved to this one tracking status, looked
                // up by a fixed uid.
                var referralTrackingStatus = new ListReferralTrackingStatusFactory(objectContext).FindObject(new Guid("5FBC0ABF-8F0C-4A5A-AB8C-2A4BBBDF1DA6"));
                
                // No change is made when the status row is missing or inactive, or when the
                // referral already has that status.
                if (referralTrackingStatus != null && !referralTrackingStatus.Inactive)
                    if (patientReferral.ReferralTrackingStatusUid != referralTrackingStatus.ReferralTrackingStatusUid)
                        patientReferral.ReferralTrackingStatusUid = referralTrackingStatus.ReferralTrackingStatusUid;
            }
        }

        /// <summary>
        /// Links the row to the relationship only when it exists; otherwise the row keeps whatever
        /// links it already had.
        /// </summary>
        private void ProcessPatientProviderRelationship(ObjectContext objectContext, RelAttachmentGroup ragMulti, Guid relationshipUid)
        {
            var patientProviderRelationship = new PatientProviderRelationshipFactory(objectContext).FindObject(relationshipUid);
            if (patientProviderRelationship != null)
                ragMulti.PatientProviderRelationshipUid = patientProviderRelationship.PatientProviderRelationshipUid;
        }
    }
}

/*
 * Handles electronic prescription change requests (ChangeRx) on messages: for each change item it
 * validates the item, applies the accept or deny outcome to the affected visit medication, and
 * creates an outbound transmission holding the generated response XML. The message-level methods
 * open a child object context and reload the message inside it. They then loop over its change
 * items, calling the per-item methods, may create a completion notification, and finally save and
 * copy the message data back onto the caller's message. Per-item methods skip items already marked
 * workflow-processed. On the workflow path they mark the item and complete the message once every
 * item is marked. Prior authorization requests take a lighter path that only flags controlled
 * drugs whose provider's EPCS enrollment XML shows an enrolled NPI with an active DEA.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices.AccountManagement;
using System.Linq;
using Neo.Core;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using System.Xml.Linq;
using System.Xml.XPath;
using AppService.Core.Repositories.Medication;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeClientService : IPrescribeClientService
    {
        #region ChangeRx
        /// <summary>
        /// Creates the medications based on the Change Rx message passed in.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="currentUserGuid"></param>
        /// <param name="serverContext"></param>
        /// <param name="customerNumber"></param>
        /// <returns></returns>
        public Visit CreateChangeRxMedications(Message_Electronic_Rx_Change_Request msg, Guid patientUid, Guid currentUserGuid, PRMServerContext serverContext, string customerNumber, ConsentParameters consentParameters)
        {
            // The visit uid is captured inside the child context so the visit can be reloaded from
            // the caller's context after the child is disposed. Guid.Empty means no item produced
            // a visit, and the method then returns null.
            Guid visitGuid = Guid.Empty;
            msg.MessageDataXML.SetChanged(true);
            // All work happens in a child context, so nothing persists until SaveChanges below.
            // The using block disposes the child on exit, including when an item throws.
            using (ObjectContext context = ObjectContextFactory.CreateChildContext(msg.Context, "SendChangeRx"))
            {
                Visit visit = null;
                //get new isolated Message
                var isolatedMessage = MessageExtension.Cast<Message_Electronic_Rx_Change_Request>(new MessageFactory(context).FindObject(msg.MessageUid));

                // Each call receives the visit returned by the previous call. For example, with
                // three items, the second and third get whatever the first returned, or null if it
                // returned none.
                for (int j = 0; j < isolatedMessage.MessageDataXML.ChangeRxItems.Count; j++)
                {
                    var changeRxItem = isolatedMessage.MessageDataXML.ChangeRxItems[j];
                    visit = CreateChangeRxMedications(isolatedMessage, changeRxItem, visit, patientUid, currentUserGuid, serverContext, customerNumber, consentParameters);
                }

                if (visit != null)
                    visitGuid = visit.VisitUid;

                // Saving only when the child has pending changes avoids an empty save. After
                // saving, the reloaded message's data is copied onto msg so the caller's object
                // reflects the work done here.
                if (context.HasChanges)
                {
                    context.SaveChanges();
                    isolatedMessage.MessageDataXML.CopyToParentContext(isolatedMessage, msg);
                }
            }

            if (visitGuid == Guid.Empty)
                return null;

            // The visit is loaded through msg.Context rather than the disposed child context, so
            // the returned object stays usable by the caller.
            return new VisitFactory(msg.Context).FindObject(visitGuid);
        }

        /// <summary>
        /// Message-level send using the same child-context pattern. It passes isRxWorkflowProcess
        /// as false, so items are not marked processed and the message is not completed here.
        /// </summary>
        public void SendChangeRx(Message_Electronic_Rx_Change_Request msg, Guid patientUid, Guid currentUserGuid)
        {
            msg.MessageDataXML.SetChanged(true);
            using (ObjectContext context = ObjectContextFactory.CreateChildContext(msg.Context, "SendChangeRx"))
            {
                //get new isolated Message
                var isolatedMessage = MessageExtension.Cast<Message_Electronic_Rx_Change_Request>(new MessageFactory(context).FindObject(msg.MessageUid));

                for (int j = 0; j < isolatedMessage.MessageDataXML.ChangeRxItems.Count; j++)
                {
                    var changeRxItem = isolatedMessage.MessageDataXML.ChangeRxItems[j];
                    // j is passed as the item index and is written into the transmission control
                    // XML, so the transmission can be tied back to its item.
                    SendChangeRx(isolatedMessage, changeRxItem, j, false, patientUid, currentUserGuid);
                }

                // Only the first item's SendCompletionToUserGuid decides whether a completion
                // notification is created, and that user receives it.
                if (isolatedMessage.MessageDataXML.ChangeRxItems[0].SendCompletionToUserGuid != System.Guid.Empty)
                {
                    CreateSendCompletionMessage(isolatedMessage, currentUserGuid);
                    isolatedMessage.MessageDataXML.SetChanged(true);
                }

                if (context.HasChanges)
                {
                    context.SaveChanges();
                    isolatedMessage.MessageDataXML.CopyToParentContext(isolatedMessage, msg);
                }
            }
        }

        /// <summary>
        /// Per-item send, in this order: skip processed items, set accept-with-changes state,
        /// validate, stamp submitter and request identifiers, create the transmission, apply accept
        /// outcomes to the visit medication, then fill transmission info and generate the response
        /// XML.
        /// </summary>
        public void SendChangeRx(Message_Electronic_Rx_Change_Request msg, MessageChangeRxData.ChangeRxItem changeRxItem, int changeRxItemIndex, bool isRxWorkflowProcess, Guid patientUid, Guid currentUserGuid)
        {
            #region Check if already processed

            // RxWorkflowProcessed turns repeat calls for the same item into a no-op, so no second
            // transmission is created for it.
            if (changeRxItem.RxWorkflowProcessed)
                return;

            #endregion

            // Runs before validation so that validation sees the state this call sets on the item.
            _prescribeService.SetAcceptWithChangesRequest(msg.Context, changeRxItem, patientUid);

            // A failed validation throws before any transmission exists, with a message such as
            // "ChangeRx does not validate:  err1; err2; ".
            if (!_prescribeService.ValidateChangeRx(msg.Context, changeRxItem, patientUid, currentUserGuid))
                throw new Exception("ChangeRx does not validate:  " + string.Join("; ", changeRxItem.ValidationErrors) + "; ");

            msg.PersonUid = patientUid;
            changeRxItem.SubmitByUid = currentUserGuid;
            // The response relates to the incoming request's message ID and starts with its
            // prescriber order number. The plain accept path below replaces that order number with
            // the transmission uid.
            changeRxItem.RelatesToMessageID = changeRxItem.RequestInfo.MessageID;
            changeRxItem.PrescriberOrderNumber = changeRxItem.RequestInfo.PrescriberOrderNumber;

            //Create Transmission
            TransmissionOutbound n = new TransmissionOutboundFactory(msg.Context).CreateObject();
            // This transmission's uid is reused below as order uid, as order ID and, for
            // resubmissions, as RelatesToMessageID. The string forms always use format "N", which
            // gives 32 hex digits without hyphens.
            n.TransmissionType = "CHGRES";
            n.ForeignObjectUid = msg.MessageUid;
            n.LastModifiedDate = DateTime.Now;

            /* Add new prescription to RelVisitMedication table (if it was "Accepted") and sign it */
            RelVisitMedication relVM = null;
            // A null AcceptChangeRequest skips all medication handling. The Deny value matches
            // neither case, so denied items also get only the transmission.
            if (changeRxItem.AcceptChangeRequest != null)
            {
                switch (changeRxItem.AcceptChangeRequest)
                {
                    //1 = GenericAcceptWithChanges, 2 = Accept With Change, 0 = Deny
                    case (int)MessageChangeRxData.ChangeRxItem.DenyCode.GenericAcceptWithChanges:
                    // Both accept codes share this block; only AcceptWithChanges can enter the
                    // generic cancel-and-resubmit branch.
                    case (int)MessageChangeRxData.ChangeRxItem.DenyCode.AcceptWithChanges:
                        //Add relvisitmed
                        relVM = new RelVisitMedicationFactory(msg.Context).FindObject(changeRxItem.RelVisitMedicationUid);

                        //Sign            
                        if (relVM.eRxStatusUid == SystemGuid.eRxControlledDrugRequiresSignatureUid)
                        {
                            // A controlled drug still requiring a signature is first passed to
                            // EPrescribeStatus, so its status can move on before the status check
                            // below.
                            _prescribeService.EPrescribeStatus(relVM, true, true, false, false);
                        }

                        // Only the queued-for-transmission and EPCS Gold signature-required
                        // statuses may continue. Any other status throws, and the item is not
                        // sent.
                        if (relVM.eRxStatusUid != SystemGuid.eRxQueueForTransmissionStatusUid && relVM.eRxStatusUid != SystemGuid.eRxEPCSGold0SignatureRequiredUid)
                        {
                            throw new Exception("Medications not marked ready for electronic transmission: " + relVM.eRxStatusUid.ToString());
                        }
                        
                        //Add Visit
                        AddVisitToPatientMedication(relVM);

                        //For AcceptWithChanges, send CancelRx for original if it has not been transmitted and then resubmit Rx
                        if (changeRxItem.AcceptChangeRequest == (int)MessageChangeRxData.ChangeRxItem.DenyCode.AcceptWithChanges)
                        {
                            // Cancel original

                            if (changeRxItem?.RxMessageFromChangeRxRequest?.Body?.GetChangeRequestType() == "Generic")
                            {
                                // For a generic change accepted with changes, the code flags the
                                // item and restores the request's order number. It then sends
                                // CancelRx for the original when allowed, and resubmits the
                                // medication as a new eRx.
                                changeRxItem.IsDenyGenericAcceptWithChanges = true;
                                changeRxItem.PrescriberOrderNumber = changeRxItem.RequestInfo.PrescriberOrderNumber;

                                List<string> keyFields;
                                RelPatientMedication relPatientMedication = new RelPatientMedicationFactory(relVM.Context).FindObject(changeRxItem.RelPatientMedicationUid);
                                var canCancelRx = _prescribeService.CanCancelRxMedication(relPatientMedication, out keyFields);

                                // CancelRx is sent only when CanCancelRxMedication allows it; the
                                // resubmission below runs either way.
                                if (canCancelRx)
                                {
                                    SendCancelRx(relPatientMedication, changeRxItem.PharmacyUid, changeRxItem.ProviderUid, changeRxItem.SupervisingProviderUid, currentUserGuid, changeRxItem.ServiceSiteUid);
                                }

                                // New
                                relVM.Prescribed = false;
                                // The resubmitted order is linked to this transmission's uid, so
                                // the new eRx and the ChangeRx response share one identifier.
                                relVM.eRxRequest.TransmissionInfo.OrderUid = n.TransmissionOutboundUid;
                                relVM.eRxRequest.TransmissionInfo.OrderID = n.TransmissionOutboundUid.ToString("N");
                                relVM.eRxRequest.TransmissionInfo.OrderDateTime = DateTime.Now;
                                relVM.eRxRequest.RelatesToMessageID = n.TransmissionOutboundUid.ToString("N");
                                relVM.eRxRequest.SetChanged(true);

                                _prescribeService.SubmitERx(relVM.Visit, currentUserGuid, null, relVM, true);

                                // Leaving the switch here skips the SPO post and the fulfilment
                                // and status updates of the plain accept path.
                                break;
                            }
                        }

                        // A provider change also leads to cancel and resubmit. This applies to
                        // both accept codes and needs a non-empty RequestProviderUid that differs
                        // from ProviderUid; an empty RequestProviderUid never triggers it.
                        if (changeRxItem.ProviderUid != changeRxItem.RequestProviderUid && changeRxItem.RequestProviderUid != Guid.Empty)
                        {
                            // Cancel original

                            changeRxItem.IsDenyWithNewProviderChange = true;
                            changeRxItem.PrescriberOrderNumber = changeRxItem.RequestInfo.PrescriberOrderNumber;

                            List<string> keyFields;
                            RelPatientMedication relPatientMedication = new RelPatientMedicationFactory(relVM.Context).FindObject(changeRxItem.RelPatientMedicationUid);
                            var canCancelRx = _prescribeService.CanCancelRxMedication(relPatientMedication, out keyFields);

                            if (canCancelRx)
                            {
                                SendCancelRx(relPatientMedication, changeRxItem.PharmacyUid, changeRxItem.ProviderUid, changeRxItem.SupervisingProviderUid, currentUserGuid, changeRxItem.ServiceSiteUid);
                            }

                            // New
                            relVM.Prescribed = false;
                            relVM.eRxRequest.TransmissionInfo.OrderUid = n.TransmissionOutboundUid;
                            relVM.eRxRequest.TransmissionInfo.OrderID = n.TransmissionOutboundUid.ToString("N");
                            relVM.eRxRequest.TransmissionInfo.OrderDateTime = DateTime.Now;
                            relVM.eRxRequest.RelatesToMessageID = n.TransmissionOutboundUid.ToString("N");
                            relVM.eRxRequest.SetChanged(true);

                            _prescribeService.SubmitERx(relVM.Visit, currentUserGuid, null, relVM, true);

                            // As in the generic branch, this skips the SPO post and the fulfilment
                            // updates below.
                            break;
                        }
                        // Reached only by accepted items that took neither resubmission branch.
                        cyviRix.FrameworkBO.Util.Surescripts.SpoInitiation.PostSpoRequest(relVM.Context, relVM, Guid.Empty, PRMServerContext.Current); //v6.4 SPO
                        
                        // On this path the order number becomes the transmission uid in place of
                        // the request's number set earlier.
                        changeRxItem.PrescriberOrderNumber = n.TransmissionOutboundUid.ToString("N");
                        relVM.Prescribed = true;
                        relVM.FulfillmentMethod = RelVisitMedication.FulfillmentMethods.ElectronicPrescription;
                        relVM.FormularyXML.DeliveryMethod = "E";
                        relVM.FulfillmentDateTime = DateTime.Now;
                        // An EPCS Gold signature-required medication is not marked Administered;
                        // instead its transmission is held in PendingApproval.
                        if (relVM.eRxStatusUid != SystemGuid.eRxEPCSGold0SignatureRequiredUid)
                        {
                            relVM.Status = RelVisitMedication.Statuss.Administered;
                        }
                        else
                        {
                            n.Status = TransmissionOutbound.Statuss.PendingApproval;
                        }
                        relVM.SetProperty("StatusMessage", null);
                        break;
                }
            }

            // Every item not skipped, whatever its outcome, gets this transmission's info;
            // SetTransmissionInfoChanged records the change on msg.
            changeRxItem.TransmissionInfo.OrderID = n.TransmissionOutboundUid.ToString("N");
            changeRxItem.TransmissionInfo.OrderUid = n.TransmissionOutboundUid;
            changeRxItem.TransmissionInfo.OrderDateTime = DateTime.Now;
            changeRxItem.SetTransmissionInfoChanged(msg);

            // Generated after all item changes above, so the XML carries the final order number
            // and transmission info.
            n.RawMessage = new global::FrameworkBO.Util.NCPDPD.V6R1eChangeRxResponseNorsaviaXMLGenerator().GenerateChangeRxRequest(msg, changeRxItem).ToString();
            n.Description = "ChangeRx Message Generated at " + DateTime.Now.ToString();
            // The medication uid is included only when the item has one. IsEPCSGold is added only
            // when relVM was loaded with Gold status. For example, index 2 without a medication
            // gives
            // "<ChangeRx><MessageUid>…</MessageUid><ChangeRxIndex>2</ChangeRxIndex></ChangeRx>".
            if (changeRxItem.RelVisitMedicationUid != System.Guid.Empty)
            {
                n.TransmissionControlXML = string.Format("<ChangeRx><MessageUid>{0}</MessageUid><ChangeRxIndex>{1}</ChangeRxIndex><RelVisitMedicationUid>{2}</RelVisitMedicationUid>{3}</ChangeRx>", msg.MessageUid.ToString(), changeRxItemIndex, changeRxItem.RelVisitMedicationUid, (relVM != null && relVM.eRxStatusUid == SystemGuid.eRxEPCSGold0SignatureRequiredUid ? "<IsEPCSGold>True</IsEPCSGold>" : ""));
            }
            else
            {
                n.TransmissionControlXML = string.Format("<ChangeRx><MessageUid>{0}</MessageUid><ChangeRxIndex>{1}</ChangeRxIndex></ChangeRx>", msg.MessageUid.ToString(), changeRxItemIndex);
            }
            msg.MessageDataXML.SetChanged(true);

            // Only the workflow path marks the item processed and clears
            // IsRequestOriginallyUnmatched.
            if (isRxWorkflowProcess)
            {
                changeRxItem.RxWorkflowProcessed = true;
                msg.MessageDataXML.IsRequestOriginallyUnmatched = null;

                // The message completes only when every item in it is marked processed, not just
                // this one.
                bool allProcessed = true;
                for (int j = 0; j < msg.MessageDataXML.ChangeRxItems.Count; j++)
                {
                    if (msg.MessageDataXML.ChangeRxItems[j].RxWorkflowProcessed == false)
                        allProcessed = false;
                }

                if (allProcessed)
                    msg.Complete(currentUserGuid);
            }
        }

        /// <summary>
        /// Creates a child change-response message under msg in msg.Context, so it is saved
        /// together with the caller's context changes.
        /// </summary>
        private void CreateSendCompletionMessage(Message_Electronic_Rx_Change_Request msg, Guid currentUserGuid)
        {
            Message_Electronic_Rx_Change_Request notificationMessage;
            //Send message
            notificationMessage = msg.Context.CreateObject<Message_Electronic_Rx_Change_Request>();
            notificationMessage.CreatedByUid = currentUserGuid;
            notificationMessage.PersonUid = msg.PersonUid;
            notificationMessage.MessageSubTypeUid = SystemGuid.ElectronicRxChangeResponseMessageSubType;
            notificationMessage.ParentMessageUid = msg.MessageUid;
            notificationMessage.MessageUrgencyUid = msg.MessageUrgencyUid;

            // Any item whose AcceptChangeRequest differs from Deny counts as approved. Because the
            // comparison is lifted, an item with a null value also counts as approved.
            bool approvedRequest = false;
            foreach (var item in msg.MessageDataXML.ChangeRxItems)
            {
                if (item.AcceptChangeRequest != (int)MessageChangeRxData.ChangeRxItem.DenyCode.Deny)
                {
                    approvedRequest = true;
                    break;
                }
            }

            // The header uses the total item count. For example, three items with one accepted
            // give "3 Change Request(s) processed!  Please let the patient/pharmacy know.".
            notificationMessage.Header = approvedRequest ? $"{msg.MessageDataXML.ChangeRxItems.Count} Change Request(s) processed!  Please let the patient/pharmacy know." :
                                                           $"{msg.MessageDataXML.ChangeRxItems.Count} Change Request(s) denied!  Please let the patient/pharmacy know.";
            // The notification is assigned to the first item's SendCompletionToUserGuid, the same
            // value that triggered its creation.
            notificationMessage.AddAssignedToUserOrGroup(msg.MessageDataXML.ChangeRxItems[0].SendCompletionToUserGuid, true);
        }
        #endregion

        #region ChangeRx Prior Authorization

        /// <summary>
        /// Processes a prior authorization message.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="currentUserGuid"></param>
        public void SendChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, Guid patientUid, Guid currentUserGuid)
        {
            // Every item is validated against msg.Context before the child context opens, so one
            // failure throws before any item is sent.
            for (int j = 0; j < msg.MessageDataXML.ChangeRxItems.Count; j++)
            {
                var changeRxItem = msg.MessageDataXML.ChangeRxItems[j];

                if (!_prescribeService.ValidateChangeRx(msg.Context, changeRxItem, patientUid, currentUserGuid))
                    throw new Exception("ChangeRx does not validate:  " + string.Join("; ", changeRxItem.ValidationErrors) + "; ");
            }

            msg.MessageDataXML.SetChanged(true);
            // From here on, the same pattern as the change-request overload: reload in a child
            // context, send each item, notify if requested, then save and copy back.
            using (ObjectContext context = ObjectContextFactory.CreateChildContext(msg.Context, "SendChangeRx"))
            {
                //get new isolated Message
                var isolatedMessage = MessageExtension.Cast<Message_Electronic_Prior_Authorization_Info_Request>(new MessageFactory(context).FindObject(msg.MessageUid));

                for (int j = 0; j < isolatedMessage.MessageDataXML.ChangeRxItems.Count; j++)
                {
                    var changeRxItem = isolatedMessage.MessageDataXML.ChangeRxItems[j];

                    SendChangeRx(isolatedMessage, changeRxItem, j, false, patientUid, currentUserGuid);
                }

                // As with change requests, only the first item's completion user decides whether a
                // notification is created.
                if (isolatedMessage.MessageDataXML.ChangeRxItems[0].SendCompletionToUserGuid != System.Guid.Empty)
                {
                    CreateSendCompletionMessage(isolatedMessage, currentUserGuid);
                    isolatedMessage.MessageDataXML.SetChanged(true);
                }

                if (context.HasChanges)
                {
                    context.SaveChanges();
                    isolatedMessage.MessageDataXML.CopyToParentContext(isolatedMessage, msg);
                }
            }
        }

        /// <summary>
        /// Returns false for a missing or inactive directory entry, or when EPCS is required but
        /// not enabled. It also returns false for a missing or inactive ProviderEPCS record.
        /// Otherwise the result comes from the signature XML check.
        /// </summary>
        private static bool IsEPCSGoldEnabled(ProviderDirectory pd, bool requireSurescriptsEPCSEnabled = true)
        {
            if (pd == null)
                return false;

            if (pd.Inactive)
                return false;

            if (requireSurescriptsEPCSEnabled && !pd.IsEPCSEnabled)
                return false;

            // The EPCS record is looked up by the directory entry's ProviderUid.
            ProviderEPCS epcs = new ProviderEPCSFactory(pd.Context).FindObject(pd.ProviderUid);
            if (epcs == null)
                return false;

            if (epcs.Inactive)
                return false;

            return (IsProviderEPCSGold(epcs.DigitalSignatureXML, pd.NPI));
        }
        private static bool IsProviderEPCSGold(string digitalSignatureXML, string npi)
        {
            // Missing XML or a missing NPI gives false without parsing.
            if (string.IsNullOrEmpty(digitalSignatureXML))
                return false;

            if (string.IsNullOrEmpty(npi))
                return false;

            try
            {
                XDocument doc = XDocument.Parse(digitalSignatureXML);
                // Selects the DEA element with text ACTIVE under the NPI whose value attribute
                // equals npi, provided that NPI also has a PrescriberStatus of ENROLLED. Any match
                // means Gold.
                XElement nodeProviderIsEPCSGold = doc.XPathSelectElement($"/EnableEPCSSignature/EPCSGold/NPIList/NPI[@value = '{npi}']/PrescriberStatus[.='ENROLLED']/../DEA[.='ACTIVE']");

                return nodeProviderIsEPCSGold == null ? false : true;
            }
            catch
            {
                // Malformed XML or a failing XPath yields false instead of an exception.
                return false;
            }
        }

        /// <summary>
        /// Prior authorization per-item send. Validation and SetAcceptWithChangesRequest are not
        /// called here, and only the GenericAcceptWithChanges code changes a medication.
        /// </summary>
        public void SendChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, MessageChangeRxData.ChangeRxItem changeRxItem, int changeRxItemIndex, bool isRxWorkflowProcess, Guid patientUid, Guid currentUserGuid)
        {
            #region Check if already processed

            if (changeRxItem.RxWorkflowProcessed)
                return;

            #endregion

            msg.PersonUid = patientUid;
            changeRxItem.SubmitByUid = currentUserGuid;
            changeRxItem.RelatesToMessageID = changeRxItem.RequestInfo.MessageID;
            changeRxItem.PrescriberOrderNumber = changeRxItem.RequestInfo.PrescriberOrderNumber;
            // Unlike the change-request path, the message data is flagged changed before the
            // outcome is applied.
            msg.MessageDataXML.SetChanged(true);

            /* Add new prescription to RelVisitMedication table (if it was "Accepted") and sign it */
            RelVisitMedication relVM = null;
            if (changeRxItem.AcceptChangeRequest != null)
            {
                //1 = GenericAcceptWithChanges, 2 = Accept With Change, 0 = Deny
                switch (changeRxItem.AcceptChangeRequest)
                {

                    // AcceptWithChanges and Deny fall through the switch, leaving relVM null.
                    case (int)MessageChangeRxData.ChangeRxItem.DenyCode.GenericAcceptWithChanges:
                        RelPatientMedication rpm = new RelPatientMedicationFactory(msg.Context).FindObject(changeRxItem.RelPatientMedicationUid);
                        if (rpm != null)
                        {
                            // The item's RelVisitMedicationUid is replaced from the patient
                            // medication whenever that medication is found, even for
                            // non-controlled drugs.
                            changeRxItem.RelVisitMedicationUid = rpm.RelVisitMedicationUid;

                            // Only a controlled drug whose provider directory entry passes the
                            // EPCS Gold check gets the signature-required status and sets relVM.
                            if (rpm.RelVisitMedicationUid != System.Guid.Empty && rpm.RelVisitMedication.MedicationSIG.IsControlledDrug)
                            {
                                var pd = ProviderDirectory.GetProviderDirectory(rpm.RelVisitMedication.MedicationSIG.Provider, rpm.RelVisitMedication.Visit.ServiceSiteUid);
                                if (pd != null && IsEPCSGoldEnabled(pd))
                                {
                                    relVM = rpm.RelVisitMedication;
                                    relVM.eRxStatusUid = SystemGuid.eRxEPCSGold0SignatureRequiredUid;
                                }
                            }
                        }
                        break;
                }
            }

            TransmissionOutbound n = new TransmissionOutboundFactory(msg.Context).CreateObject();
            n.TransmissionType = "CHGRES";
            n.ForeignObjectUid = msg.MessageUid;
            // relVM is set only in the EPCS Gold controlled-drug case, so whenever this branch
            // runs the control XML includes the medication uid and the IsEPCSGold element.
            if (relVM != null)
            {
                n.TransmissionControlXML = string.Format("<ChangeRx><MessageUid>{0}</MessageUid><ChangeRxIndex>{1}</ChangeRxIndex><RelVisitMedicationUid>{2}</RelVisitMedicationUid>{3}</ChangeRx>", msg.MessageUid.ToString(), changeRxItemIndex, changeRxItem.RelVisitMedicationUid, (relVM != null && relVM.eRxStatusUid == SystemGuid.eRxEPCSGold0SignatureRequiredUid ? "<IsEPCSGold>True</IsEPCSGold>" : ""));
            }
            else
            {
                n.TransmissionControlXML = string.Format("<ChangeRx><MessageUid>{0}</MessageUid><ChangeRxIndex>{1}</ChangeRxIndex></ChangeRx>", msg.MessageUid.ToString(), changeRxItemIndex);
            }
            n.LastModifiedDate = DateTime.Now;

            changeRxItem.TransmissionInfo.OrderID = n.TransmissionOutboundUid.ToString("N");
            changeRxItem.TransmissionInfo.OrderUid = n.TransmissionOutboundUid;
            changeRxItem.TransmissionInfo.OrderDateTime = DateTime.Now;
            changeRxItem.SetTransmissionInfoChanged(msg);

            n.RawMessage = new global::FrameworkBO.Util.NCPDPD.V6R1eChangeRxResponseNorsaviaXMLGenerator().GenerateChangeRxRequest(msg, changeRxItem).ToString();
            n.Description = "ChangeRx Message Generated at " + System.DateTime.Now.ToString();

            // Gold medications hold the transmission in PendingApproval and link the medication's
            // eRx request to this transmission's uid.
            if (relVM != null && relVM.eRxStatusUid == SystemGuid.eRxEPCSGold0SignatureRequiredUid)
            {
                n.Status = TransmissionOutbound.Statuss.PendingApproval;

                relVM.eRxRequest.TransmissionInfo.OrderUid = n.TransmissionOutboundUid;
                relVM.eRxRequest.TransmissionInfo.OrderID = n.TransmissionOutboundUid.ToString("N");
                relVM.eRxRequest.TransmissionInfo.OrderDateTime = DateTime.Now;
                relVM.eRxRequest.RelatesToMessageID = n.TransmissionOutboundUid.ToString("N");
                relVM.eRxRequest.SetChanged(true);
            }

            // Same completion rule as the change-request path: mark this item, then complete the
            // message once every item is processed.
            if (isRxWorkflowProcess)
            {
                changeRxItem.RxWorkflowProcessed = true;
                msg.MessageDataXML.IsRequestOriginallyUnmatched = null;

                bool allProcessed = true;
                for (int j = 0; j < msg.MessageDataXML.ChangeRxItems.Count; j++)
                {
                    if (msg.MessageDataXML.ChangeRxItems[j].RxWorkflowProcessed == false)
                        allProcessed = false;
                }

                if (allProcessed)
                    msg.Complete(currentUserGuid);
            }
        }

        #endregion
    }
}

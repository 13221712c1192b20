/*
 * Handles a pharmacist's decision on the items of an incoming refill request message and builds
 * the prescription data used to answer it. SendRxRefill validates one item, then branches on where
 * the request came from. For electronic requests it creates an outbound "REFRES" transmission,
 * updates the linked visit medication to match the accept or deny outcome, and stores the
 * generated response XML. For manual deny-with-new requests it submits the visit medication's
 * prescription directly, with no outbound record. In both cases it updates the workflow flags and
 * completes the message once every item is processed. The remaining methods build a sig result for
 * a selected refill, choosing manual or electronic handling, detect free-form sig text, and
 * initialize items on messages that are not yet completed.
 */
using AppService.Core.Models;
using System;
using System.Collections.Generic;
using System.Linq;

using AppService.Core.Models.Lists;
using AppService.Core.Models.Lists.Medications;
using FrameworkBO.Util.NCPDPD;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;
using Neo.Framework;
using AppService.Frameworks.Core.Extensions;
using AppService.Core.Models.Settings;
using cyviRix.FrameworkBO.WebServices;
using TXTextControl;
using Image = System.Drawing.Image;


namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeClientService : IPrescribeClientService
    {
        /// <summary>
        /// Changes the item and the message in place and returns nothing. It throws when validation
        /// fails. Requests from sources other than eRx or the two manual deny-with-new sources skip
        /// both branches and get only the workflow bookkeeping at the end.
        /// </summary>
        public void SendRxRefill(Message_Rx_Refill_Request msg, MessageRxRefillData.RxRefillItem rxRefillItem, int rxRefillItemIndex, bool isRxWorkflowProcess, Guid patientUid, Guid currentUserGuid)
        {
            // Once an item is marked processed, calling again does nothing, including the check
            // for whether the whole message is complete.
            if (rxRefillItem.RxWorkflowProcessed)
            {
                return;
            }

            // This runs before ValidateRxRefill, so the validation and the warnings below see
            // whatever this call has set on the item.
            _prescribeService.SetAcceptWithChangesRequest(msg.Context, rxRefillItem, patientUid);
            if (!_prescribeService.ValidateRxRefill(msg.Context, rxRefillItem, patientUid, currentUserGuid))
            {
                // The warnings are joined with "; " and one more "; " is added at the end. For
                // example, warnings A and B give "RxRefill does not validate:  A; B; ". At this
                // point the message has not yet been given the patient or the user.
                throw new Exception($"RxRefill does not validate:  {string.Join("; ", _prescribeService.EPrescribeWarnings(msg.Context, rxRefillItem, patientUid, currentUserGuid, false))}; ");
            }

            Provider rxProvider = new ProviderFactory(msg.Context).FindObject(rxRefillItem.ProviderUid);
            // Looks up the directory entry that ties the item's provider to the item's service
            // site.
            var rxProviderDirectory = ProviderDirectory.GetProviderDirectory(rxProvider, rxRefillItem.ServiceSiteUid);
            if (rxProviderDirectory == null || rxProviderDirectory.Inactive)
            {
                // When the provider has no directory entry at that site, or the entry is inactive,
                // a plain Accept becomes AcceptWithChanges. Deny and the other choices are left as
                // they are.
                if (rxRefillItem.AcceptRefillRequest == (int)MessageRxRefillData.AcceptRefillRequest.Accept)
                {
                    rxRefillItem.AcceptRefillRequest = (int)MessageRxRefillData.AcceptRefillRequest.AcceptWithChanges;
                }
            }


            // The patient and submitting user are stamped before branching, so the generated XML
            // and the saved records both carry them.
            msg.PersonUid = patientUid;
            rxRefillItem.SubmitByUid = currentUserGuid;

            if (rxRefillItem.RefillRequestSource == MessageRxRefillData.RequestSource.eRx)
            {
                // An electronic response must refer to the incoming request's message ID and its
                // order number. The plain-accept path below replaces the order number.
                rxRefillItem.RelatesToMessageID = rxRefillItem.RequestInfo.MessageID;
                rxRefillItem.PrescriberOrderNumber = rxRefillItem.RequestInfo.PrescriberOrderNumber;

                // Assign TransmissionOutbound
                TransmissionOutbound obj = new TransmissionOutboundFactory(msg.Context).CreateObject();

                // The transmission type code and ForeignObjectUid link this outbound record back
                // to the request message. Its uid is reused below as the order ID in several
                // places.
                obj.TransmissionType = "REFRES";
                obj.ForeignObjectUid = msg.MessageUid;
                obj.LastModifiedDate = DateTime.Now;

                RelVisitMedication relVisitMedication = null;
                // If accepted new Rx Refill (also called refill with change request) the code has to create an Rx. 
                // else if it is accept for original (meaning the pharmacist is accepting the refill request as it is.), 
                // code no need to create a new Rx (which is what we used to do before we had the new Rx in the response (SupportingInfoType="RxFill"),  
                // just have to pick up the original Rx and darw it to the patient medication.
                if (rxRefillItem.AcceptRefillRequest == (int)MessageRxRefillData.AcceptRefillRequest.Accept || rxRefillItem.AcceptRefillRequest == (int)MessageRxRefillData.AcceptRefillRequest.AcceptWithChanges)
                {
                    // Loaded only for the two accept choices. On deny paths relVisitMedication
                    // stays null, and the control XML below depends on that.
                    relVisitMedication = new RelVisitMedicationFactory(msg.Context).FindObject(rxRefillItem.RelVisitMedicationUid);
                    // Only a visit medication still queued for transmission, or waiting for an
                    // EPCS signature, is answered electronically here. Any other status goes to
                    // the non-electronic flag further down.
                    if (relVisitMedication.eRxStatusUid == SystemGuid.eRxQueueForTransmissionStatusUid || relVisitMedication.eRxStatusUid == SystemGuid.eRxEPCSGold0SignatureRequiredUid)
                    {
                        // For an illegal EPCS replace, the refill is answered as deny-with-new.
                        // The request's order number is kept, the visit medication is marked not
                        // prescribed, and its eRx request is pointed at this outbound uid before
                        // the new prescription is submitted.
                        if (_prescribeService.IsIllegalEPCSReplace(rxRefillItem.AcceptRefillRequest, relVisitMedication))
                        {
                            rxRefillItem.IsDenyWithNewForIllegalEPCSReplace = true;
                            rxRefillItem.PrescriberOrderNumber = rxRefillItem.RequestInfo.PrescriberOrderNumber;

                            relVisitMedication.Prescribed = false;
                            relVisitMedication.eRxRequest.TransmissionInfo.OrderUid = obj.TransmissionOutboundUid;
                            // The "N" format writes the Guid as 32 hex digits with no hyphens, the
                            // same form used for every order ID in this method.
                            relVisitMedication.eRxRequest.TransmissionInfo.OrderID = obj.TransmissionOutboundUid.ToString("N");
                            relVisitMedication.eRxRequest.TransmissionInfo.OrderDateTime = DateTime.Now;
                            relVisitMedication.eRxRequest.RelatesToMessageID = obj.TransmissionOutboundUid.ToString("N");
                            relVisitMedication.eRxRequest.SetChanged(true);
                            _prescribeService.SubmitERx(relVisitMedication.Visit, currentUserGuid, null, relVisitMedication, true);
                        }
                        else if(rxRefillItem.ProviderUid != rxRefillItem.RequestProviderUid && rxRefillItem.RequestProviderUid != Guid.Empty)
                        {
                            rxRefillItem.IsDenyWithNewProviderChange = true; 
                            rxRefillItem.PrescriberOrderNumber = rxRefillItem.RequestInfo.PrescriberOrderNumber;

                            relVisitMedication.Prescribed = false;
                            relVisitMedication.eRxRequest.TransmissionInfo.OrderUid = obj.TransmissionOutboundUid;
                            relVisitMedication.eRxRequest.TransmissionInfo.OrderID = obj.TransmissionOutboundUid.ToString("N");
                            relVisitMedication.eRxRequest.TransmissionInfo.OrderDateTime = DateTime.Now;
                            relVisitMedication.eRxRequest.RelatesToMessageID = obj.TransmissionOutboundUid.ToString("N");
                            relVisitMedication.eRxRequest.SetChanged(true);
                            _prescribeService.SubmitERx(relVisitMedication.Visit, currentUserGuid, null, relVisitMedication, true);
                        }
                        else
                        {
                            // A plain accept uses this outbound uid as the new order number. The
                            // visit medication is recorded as sent electronically with delivery
                            // method "E".
                            rxRefillItem.PrescriberOrderNumber = obj.TransmissionOutboundUid.ToString("N");

                            relVisitMedication.Prescribed = true;
                            relVisitMedication.FulfillmentMethod = RelVisitMedication.FulfillmentMethods.SentElectronically;
                            relVisitMedication.FormularyXML.DeliveryMethod = "E";
                            relVisitMedication.FulfillmentDateTime = DateTime.Now;
                            // A medication waiting for an EPCS signature is not posted. Instead
                            // the outbound transmission itself waits with PendingSignature.
                            if (relVisitMedication.eRxStatusUid != SystemGuid.eRxEPCSGold0SignatureRequiredUid)
                            {
                                relVisitMedication.Status = RelVisitMedication.Statuss.Posted;
                            }
                            else
                            {
                                obj.Status = TransmissionOutboundBase.Statuss.PendingSignature;
                            }
                            
                            // Clears any earlier status message on the visit medication.
                            relVisitMedication.SetProperty("StatusMessage", null);

                        }
                    }
                    else
                    {
                        // The visit medication exists but is not in a transmittable status, so the
                        // accept is recorded as non-electronic.
                        rxRefillItem.IsNonElectronicAcceptResponse = true;
                    }

                    // Connective RTPS: Dispose Pending Cancel request when change request is approved again
                    ListIntegrationPartner rtpsIntegrationPartner = new ListIntegrationPartnerFactory(msg.Context).FindFirst("IntegrationPartnerUid={0} and Inactive='0'", SystemGuid.ListIntegrationPartnerConnectiveRxRTPSUid);
                    // A disposition is sent only when the active RTPS integration partner is
                    // configured and the item carries a transaction ID.
                    if (rtpsIntegrationPartner != null && !string.IsNullOrEmpty(rxRefillItem.ConnectiveRxTransactionID))
                    {
                        RxDispositionService.SendRxDisposition(rtpsIntegrationPartner, rxRefillItem.ConnectiveRxTransactionID,
                            AppService.Core.Models.RXDisposition.RxDispositionStatus.ApprovedWithChange);
                    }

                    // Runs on every accept path, including the non-electronic one, using the visit
                    // medication loaded above.
                    AddVisitToPatientMedication(relVisitMedication, false);
                }

                // Stamped for both accept and deny responses. SetTransmissionInfoChanged must run
                // before the XML is generated, or the response would carry the old transmission
                // data.
                rxRefillItem.TransmissionInfo.OrderID = obj.TransmissionOutboundUid.ToString("N"); // PayloadId
                rxRefillItem.TransmissionInfo.OrderUid = obj.TransmissionOutboundUid; // PayloadId
                rxRefillItem.TransmissionInfo.OrderDateTime = DateTime.Now;
                rxRefillItem.SetTransmissionInfoChanged(msg);
                // The raw message is built from the message and the item as they stand after all
                // the changes above.
                obj.RawMessage = new V6R1eRxRefillResponseNorsaviaXMLGenerator().GenerateRxRefillRequest(msg, rxRefillItem).ToString();
                obj.Description = $"RxRefill Message Generated at {DateTime.Now.ToString()}";
                // The control XML records the message uid, the item's index as passed by the
                // caller, and the visit medication uid when there is one. For example, index 2
                // gives "<RxRefillIndex>2</RxRefillIndex>". IsEPCSGold is added only when a loaded
                // visit medication is waiting for an EPCS signature, so deny paths never include
                // it.
                if (rxRefillItem.RelVisitMedicationUid != Guid.Empty)
                {
                    obj.TransmissionControlXML = $"<RxRefill><MessageUid>{msg.MessageUid.ToString()}</MessageUid><RxRefillIndex>{rxRefillItemIndex}</RxRefillIndex><RelVisitMedicationUid>{rxRefillItem.RelVisitMedicationUid}</RelVisitMedicationUid>{(relVisitMedication != null && relVisitMedication.eRxStatusUid == SystemGuid.eRxEPCSGold0SignatureRequiredUid ? "<IsEPCSGold>True</IsEPCSGold>" : "")}</RxRefill>";
                }
                else
                {
                    obj.TransmissionControlXML = $"<RxRefill><MessageUid>{msg.MessageUid.ToString()}</MessageUid><RxRefillIndex>{rxRefillItemIndex}</RxRefillIndex></RxRefill>";
                }
            }
            else if (rxRefillItem.RefillRequestSource == MessageRxRefillData.RequestSource.ManualDenyWithNew || rxRefillItem.RefillRequestSource == MessageRxRefillData.RequestSource.ManualDenyRightWithNew)
            {
                // Manual requests create no outbound transmission. On accept, the prescription is
                // submitted through the normal eRx submission, the RTPS disposition is sent, and
                // the medication is added to the patient's list. A denied manual item does nothing
                // here.
                if (rxRefillItem.AcceptRefillRequest == (int)MessageRxRefillData.AcceptRefillRequest.Accept || rxRefillItem.AcceptRefillRequest == (int)MessageRxRefillData.AcceptRefillRequest.AcceptWithChanges)
                {
                    rxRefillItem.IsNonElectronicAcceptResponse = true;
                    var relVisitMedication = new RelVisitMedicationFactory(msg.Context).FindObject(rxRefillItem.RelVisitMedicationUid);

                    _prescribeService.SubmitERx(relVisitMedication.Visit, currentUserGuid, null, relVisitMedication, true);

                    // Connective RTPS: Dispose Pending Cancel request when change request is approved again
                    ListIntegrationPartner rtpsIntegrationPartner = new ListIntegrationPartnerFactory(msg.Context).FindFirst("IntegrationPartnerUid={0} and Inactive='0'", SystemGuid.ListIntegrationPartnerConnectiveRxRTPSUid);
                    if (rtpsIntegrationPartner != null && !string.IsNullOrEmpty(rxRefillItem.ConnectiveRxTransactionID))
                    {
                        RxDispositionService.SendRxDisposition(rtpsIntegrationPartner, rxRefillItem.ConnectiveRxTransactionID, 
                            AppService.Core.Models.RXDisposition.RxDispositionStatus.ApprovedWithChange);
                    }

                    AddVisitToPatientMedication(relVisitMedication, false);
                }
            }

            // Runs for every request source once validation has passed.
            if (isRxWorkflowProcess)
            {
                rxRefillItem.RxWorkflowProcessed = true;
                // After pharmacist takes action clear the "IsRequestOriginallyUnmatched" If refill
                // was not matched with patient meds as it is visible in the pharmacist view already .. 
                // we do not need that flag to be set, 
                // reason: if the pharmacist decides to unmatch the same request will be rematched and 
                // we do not need that flag here.
                msg.MessageDataXML.IsRequestOriginallyUnmatched = null;

                // Every item is checked, not only this one. For example, with three items of which
                // two are processed, the message stays open, and the call that processes the third
                // item completes it.
                bool allItemsWorkflowProcessed = true;
                for (int j = 0; j < msg.MessageDataXML.RxRefillItems.Count; j++)
                {
                    if (!msg.MessageDataXML.RxRefillItems[j].RxWorkflowProcessed)
                    {
                        allItemsWorkflowProcessed = false;
                    }
                }

                if (allItemsWorkflowProcessed)
                {
                    msg.Complete(currentUserGuid);
                }
            }
        }

        /// <summary>
        /// Builds a child informational message whose subtype marks it as a refill response. It
        /// copies the patient and urgency from the request and links to it through
        /// ParentMessageUid.
        /// </summary>
        private void CreateSendCompletionMessage(Message_Rx_Refill_Request msg, Guid currentUserGuid)
        {
            var msgInformationMessage = msg.Context.CreateObject<Message_Rx_Refill_Request>();
            msgInformationMessage.CreatedByUid = currentUserGuid;
            msgInformationMessage.PersonUid = msg.PersonUid;
            msgInformationMessage.MessageSubTypeUid = SystemGuid.RxRefillResponseMessageSubType;
            msgInformationMessage.ParentMessageUid = msg.MessageUid;
            msgInformationMessage.MessageUrgencyUid = msg.MessageUrgencyUid;
            // A single item that is not denied is enough to pick the "processed" header.
            bool foundNonDeniedItem = false;
            foreach (var item in msg.MessageDataXML.RxRefillItems)
            {
                if (item.AcceptRefillRequest != (int)MessageRxRefillData.AcceptRefillRequest.Deny)
                {
                    foundNonDeniedItem = true;
                    break;
                }
            }
            // The count is the total number of items, not the number accepted. For example, three
            // items with one accepted give "3 Refill(s) processed!  Please let the
            // patient/pharmacy know."
            msgInformationMessage.Header = foundNonDeniedItem ? $"{msg.MessageDataXML.RxRefillItems.Count} Refill(s) processed!  Please let the patient/pharmacy know." : $"{msg.MessageDataXML.RxRefillItems.Count} Refill(s) denied!  Please let the patient/pharmacy know.";
            // when we touch the unassigned message it is assigned to the user who took action, 
            // meaning the completion should be sent to the user who initiated the request, the user has to be set as assigned so it reflects as unread completion.

            msgInformationMessage.AddAssignedToUserOrGroup(msg.MessageDataXML.RxRefillItems[0].SendCompletionToUserGuid, true);
        }

        /// <summary>
        /// The two manual deny-with-new sources go to the manual builder. Every other source,
        /// including eRx, goes to the electronic builder.
        /// </summary>
        public AppService.Core.Models.Medication.SigwriterResultsDto SelectRequestedRxRefill(ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, int? acceptChangeRequestIndex, Guid patientUid)
        {
            AppService.Core.Models.Medication.SigwriterResultsDto result = null;

            // For non-electronic Rx, we create the visit prescription
            if (rxRefillItem.RefillRequestSource == MessageRxRefillData.RequestSource.ManualDenyWithNew || rxRefillItem.RefillRequestSource == MessageRxRefillData.RequestSource.ManualDenyRightWithNew)
            {
                result = SelectRequestedRxRefillManual(objectContext, rxRefillItem, acceptChangeRequestIndex, patientUid);
            }
            else // eRx
            {
                result = SelectRequestedRxRefillElectronic(objectContext, rxRefillItem, acceptChangeRequestIndex, patientUid);
            }
            return result;
        }

        /// <summary>
        /// For non-electronic Rx, we create the visit prescription and set AcceptWithChangesRequest (we do not send message to SureScripts)
        /// </summary>
        private AppService.Core.Models.Medication.SigwriterResultsDto SelectRequestedRxRefillManual(ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, int? acceptChangeRequestIndex, Guid patientUid)
        {
            // ValidationErrors is replaced on every call, so it holds only this attempt's
            // problems. Each failure below adds one message and returns null.
            AppService.Core.Models.Medication.SigwriterResultsDto result = null;
            rxRefillItem.ValidationErrors = new List<string>();

            // With no selected change request, any earlier visit prescription is cleared, so a
            // stale one is not sent.
            if (!acceptChangeRequestIndex.HasValue)
            {
                rxRefillItem.VisitPrescription = null;
                rxRefillItem.ValidationErrors.Add("Medication not selected");
                return null;
            }

            RelPatientMedication relPatientMedication = null;
            // An empty patient medication uid is allowed and an empty record is created later. A
            // uid that is given but not found is an error.
            if (rxRefillItem.RelPatientMedicationUid != Guid.Empty)
            {
                relPatientMedication = new RelPatientMedicationFactory(objectContext).FindObject(rxRefillItem.RelPatientMedicationUid);
                if (relPatientMedication == null)
                {
                    rxRefillItem.ValidationErrors.Add("Medication not found in patient's history");
                    return null;
                }
            }

            if (patientUid == Guid.Empty)
            {
                rxRefillItem.ValidationErrors.Add("Patient not found");
                return null;
            }
            Patient patient = new PatientFactory(objectContext).FindObject(patientUid);

            if (patient == null)
            {
                rxRefillItem.ValidationErrors.Add("Patient not found");
                return null;
            }

            // Eligibility is null when the person has no main account. The null value is passed on
            // to the sig builder.
            PatienteRxEligibility patienteRxEligibility = patient.Person.MainAccount?.PatienteRxEligibility;

            // A pharmacy is required only when the source is eRx. Otherwise an empty uid simply
            // gives a null pharmacy.
            if (rxRefillItem.PharmacyUid == Guid.Empty && rxRefillItem.RefillRequestSource == MessageRxRefillData.RequestSource.eRx)
            {
                rxRefillItem.ValidationErrors.Add("Pharmacy not found");
                return null;
            }
            ListPharmacy pharmacy = rxRefillItem.PharmacyUid == Guid.Empty ? null : new ListPharmacyFactory(objectContext).FindObject(rxRefillItem.PharmacyUid);

            // An empty provider uid gives a null provider, which is passed on to the sig builder.
            Provider provider = rxRefillItem.ProviderUid == Guid.Empty ? null : new ProviderFactory(objectContext).FindObject(rxRefillItem.ProviderUid);
            
            // Builds the renewal message for the patient. Its dispensed medication is the source
            // for the generated sig.
            RxMessage<RxRenewalRequest> message = rxRefillItem.RxMessageForSig(patient);

            ViewSearchDrugsAndSigs viewSearchDrugsAndSig = null;
            int? medId = null;
            // The drug view lookup runs only when the patient medication has a sig with a positive
            // FDB medication ID. That ID is converted to a Guid for the query.
            if (relPatientMedication != null && relPatientMedication.MedicationSIGUid != Guid.Empty && relPatientMedication.MedicationSIG.FDB_MEDID > 0)
            {
                medId = relPatientMedication.MedicationSIG.FDB_MEDID;
                IEntityObjectList<ViewSearchDrugsAndSigs> viewResult = new ViewSearchDrugsAndSigsFactory(objectContext).FetchEntityList("LoadViewSearchDrugsAndSigs_UID", "@uidlist", medId.Value.ToGuid().ToString());
                // Exactly one matching row is required. Zero or several rows are both rejected.
                if (viewResult.Count != 1)
                {
                    rxRefillItem.ValidationErrors.Add("Dispensed medication not found in the FDB database");
                    return null;
                }
                else
                {
                    viewSearchDrugsAndSig = viewResult[0];
                }
            }
            //Sigwriter will generate SIG visit based on DTO
            //But we need to input our guid to visit prescription based on selected change request
            rxRefillItem.RelVisitMedicationUid = Guid.NewGuid();

            // A missing refill quantity is taken from the patient medication's sig, or set to 0.
            // This must run before the empty record is created below, or the default would always
            // come from that empty record.
            if (rxRefillItem.RefillQuantity == null)
            {
                rxRefillItem.RefillQuantity = relPatientMedication?.MedicationSIG?.RefillQuantityNull ?? 0;
            }

            if (relPatientMedication == null)
            {
                // Creates an in-memory patient medication with a new uid so the sig builder always
                // gets one.
                relPatientMedication = new RelPatientMedicationFactory(objectContext).CreateObject(Guid.NewGuid());
            }

            //OrderEntry sig creation always requires date without time, use today
            DateTime today = DateTime.Now.Date;

            // The new visit medication uid is passed in so the generated prescription uses the uid
            // set on the item above.
            result = SigFromRxMedication(objectContext, true, patient, relPatientMedication, message.Body.MedicationDispensed, viewSearchDrugsAndSig, provider, pharmacy, patienteRxEligibility, rxRefillItem.RelVisitMedicationUid, rxRefillItem.RefillQuantity, today);

            // When the patient medication's sig has a unit of measure, that unit replaces the
            // builder's. Otherwise the builder's unit is kept.
            result.UnitOfMeasure = relPatientMedication != null && relPatientMedication.MedicationSIGUid != Guid.Empty && relPatientMedication.MedicationSIG.SIGQuantityUnitOfMeasureUid != Guid.Empty ? new AppService.Core.Models.Lists.UnitOfMeasureDto()
            {
                Code = relPatientMedication?.MedicationSIG.SIGQuantityUnitOfMeasure?.Code,
                Id = relPatientMedication.MedicationSIG.SIGQuantityUnitOfMeasureUid,
                Name = relPatientMedication?.MedicationSIG.SIGQuantityUnitOfMeasure?.Name,
                NCtlCode = relPatientMedication?.MedicationSIG.SIGQuantityUnitOfMeasure?.NCItCode,
                Notes = relPatientMedication?.MedicationSIG.SIGQuantityUnitOfMeasure?.Notes,
                PrescriptionText = relPatientMedication?.MedicationSIG.SIGQuantityUnitOfMeasure?.PrescriptionText,
            } : result.UnitOfMeasure;

            // Only ManualDenyWithNew gets a default action, not ManualDenyRightWithNew. For
            // example, an oral tablet sig with no action and no free text gets the "Take" action.
            // If that list entry is not found, the sig is left as it is.
            if (rxRefillItem.RefillRequestSource == MessageRxRefillData.RequestSource.ManualDenyWithNew)
            {
                if (result.Instruction?.Action == null &&
                    result.Route?.Id != null &&
                    result.Instruction.DosageUnit?.Id != null)
                {
                    if (result.Route.Id.Value == SystemGuid.MedicationRoute_Oral)
                    {
                        if (result.Instruction.DosageUnit.Id.Value == SystemGuid.MedicationUnit_Tablets ||
                            result.Instruction.DosageUnit.Id.Value == SystemGuid.MedicationUnit_Capsules)
                        {
                            if (!HasFreeFormTextInSig(result.Instruction))
                            {
                                ListMedicationAction medActionTake = new ListMedicationActionFactory(objectContext).FindObject(SystemGuid.MedicationAction_Take);
                                if (medActionTake != null)
                                {
                                    result.Instruction.Action = new AppService.Core.Models.Lists.Medications.MedicationActionDto()
                                    {
                                        DisplayOrder = medActionTake.DisplayOrder,
                                        ExternalID = medActionTake.ExternalID,
                                        Id = medActionTake.MedicationActionUid,
                                        Name = medActionTake.Name,
                                        Notes = medActionTake.Notes,
                                    };
                                }
                            }
                        }
                    }
                }
            }

            //Converts DTO to string
            rxRefillItem.VisitPrescription = _prescribeService.SerializeVisitPrescriptionDto(result, true);
            // Runs after the prescription is serialized, so it sees the new VisitPrescription
            // string on the item.
            _prescribeService.SetAcceptWithChangesRequest(objectContext, rxRefillItem, patientUid);
            return result;
        }

        /// <summary>
        /// MySigwriter has created some Sigs that if there's free form text in a SIG then there could be an unmatched order-----
        /// if the SIGs doesn't have any free text then it is matched and a Rx is created for it and added to the provider's eRx queue.
        /// The check below is if the SIG has any free text in the SIG.
        /// </summary>
        private bool HasFreeFormTextInSig(AppService.Core.Models.Medication.SigwriterResultsDto.InstructionDto instruction)
        {
            // A null instruction counts as having no free text. Each of the eight text slots is
            // checked, and whitespace-only text counts as free text because only null or empty is
            // ignored.
            if (instruction == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(instruction.StartText))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(instruction.PostActionText))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(instruction.PostDosageQuantityText))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(instruction.PostDosageUnitText))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(instruction.PostRouteText))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(instruction.PostFrequencyText))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(instruction.PostPrnText))
            {
                return true;
            }
            if (!string.IsNullOrEmpty(instruction.EndText))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Completed messages, those with a completion date, are left as they are. Otherwise each
        /// item is initialized in list order with the same reinitialize flag.
        /// </summary>
        public void InitializeRxRefill(Message_Rx_Refill_Request msg, Guid patientUid, bool reinitialize = false)
        {
            if (!msg.DateCompletedNull.HasValue)
            {
                foreach (MessageRxRefillData.RxRefillItem rxRefillItem in msg.MessageDataXML.RxRefillItems)
                {
                    InitializeRxRefill(msg, rxRefillItem, patientUid, reinitialize);
                }
            }
        }
    }
}

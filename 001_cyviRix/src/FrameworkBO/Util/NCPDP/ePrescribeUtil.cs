/*
 * Turns a pharmacy's change request into local records and then queues the prescriber's answer for
 * sending. CreateChangeRxMedications runs first: for each change item that is not denied, it adds
 * a new prescription to one completed refill-type visit, builds the requested-values XML where the
 * item is accepted outright, and discontinues the original patient medication. SendChangeRx then
 * reads the same items and uses the RelVisitMedicationUid and VisitUid written onto them. It
 * creates one outbound "CHGRES" transmission per item and moves each non-denied medication into
 * the transmission queue or, for type "G" changes, into a new-prescription submission. Both
 * methods validate every item, work in a child ObjectContext, and save once after the loop.
 */
using Neo.Core;
using cyviRix.Framework.NeoWrapper;
using cyviRix.Prm.BusinessObject;
using Neo.Framework;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP;
using System;
using cyviRix.FrameworkBO.Util;
using System.Net.Http;
using System.Transactions;
using System.Net;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Rx;
using cyviRix.Framework.Context;
using cyviRix.Framework;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;
using AppService.Core.Repositories.Medication;
using Leadtools;
using System.Xml.Linq;
using System.Security.Cryptography.X509Certificates;
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using AppService.Frameworks.Core.Extensions;
using AppService.Core.Models.Medication;
using AppService.Frameworks.Validation;

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {
        #region RefillResponse

        private static int? refillResponseHoursStale;

        /// <summary>
        /// Response codes held in ChangeRxItem.AcceptChangeRequest; the methods below compare the
        /// item's value against them to choose a path.
        /// </summary>
        public const int DenyRx = 0;
        public const int AcceptRx = 1;
        public const int DenyWithNewRx = 2;
        /// <summary>
        /// This is the value SetAcceptWithChangesRequest assigns when an "Accept" cannot stand as
        /// it is. Code 2 is therefore the value the "G" branch in SendChangeRx checks for.
        /// </summary>
        public const int AcceptWithChanges = 2;

        /// <summary>
        /// Formats a value for an XML element in the requested-values document: null gives "", a
        /// bool gives "True" or "False", and anything else is its ToString() passed through
        /// SIGDetail.CompactWhitespaces. For example, Scrub(null) returns "" and Scrub(true)
        /// returns "True".
        /// </summary>
        public static string Scrub(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }
            if (obj is bool)
            {
                return (bool) obj ? "True" : "False";
            }
            return SIGDetail.CompactWhitespaces(obj.ToString());
        }


        #endregion RefillResponse

        #region RefReq/RefRes/RxFillSTatus
        /// <summary>
        /// Creates the patient-level medication for a visit medication, but only when the visit
        /// medication is ready to prescribe, administered, sample-given or revised, and has no
        /// linked patient medication yet. In every other case it returns null, so callers get
        /// either a new object or nothing.
        /// </summary>
        public static RelPatientMedication AddVisitToPatientMedication(RelVisitMedication relVisitMedication)
        {
            RelPatientMedication relPatientMedication = null;

            ISigwriterService sigwriter = new SigwriterService(new ChangeRxDelegateSecurityService());
            if (relVisitMedication.ReadyToPrescribe || 
                relVisitMedication.MedicationSIG.IsAdministered || 
                relVisitMedication.MedicationSIG.IsSampleGiven || 
                relVisitMedication.MedicationSIG.IsRevised)
            {
                // A non-empty link collection means a patient medication already exists for this
                // visit medication, so nothing new is created.
                if (relVisitMedication.RelPatientMedicationRelVisitMedication == null || relVisitMedication.RelPatientMedicationRelVisitMedication.Count == 0)
                {
                    Guid relPatientMedicationUid = Guid.NewGuid();
                    Guid medicationSigUid = Guid.NewGuid();

                    RelPatientMedicationFactory rxMedicationFactory = new RelPatientMedicationFactory(relVisitMedication.Context);
                    relPatientMedication = rxMedicationFactory.CreateObject(relPatientMedicationUid);

                    MedicationSIGFactory medicationSigFactory = new MedicationSIGFactory(relVisitMedication.Context);
                    MedicationSIG newMedicationSig = medicationSigFactory.CreateObject(medicationSigUid);
                    // The new patient medication gets its own SIG copied from the visit's SIG, so
                    // the two records do not share one SIG object.
                    sigwriter.CloneMedicationSigObject(relVisitMedication.MedicationSIG, newMedicationSig, true, true);
                    // Creator and creation time are copied after the clone so the new SIG carries
                    // the visit SIG's values for both.
                    newMedicationSig.CreatedBy = relVisitMedication.MedicationSIG.CreatedBy;
                    newMedicationSig.CreatedDateTime = relVisitMedication.MedicationSIG.CreatedDateTime;

                    relPatientMedication.MedicationSIG = newMedicationSig;

                    // The active date, patient and entering visit all come from the owning visit,
                    // so relVisitMedication.Visit must be loaded.
                    relPatientMedication.ActiveDate = relVisitMedication.Visit.VisitDate;
                    relPatientMedication.PatientUid = relVisitMedication.Visit.PatientUid;
                    relPatientMedication.EnteredFromVisitUid = relVisitMedication.Visit.VisitUid;
                    // The visit SIG's provider is used only when the cloned SIG's ProviderUid is
                    // still DB-null; a provider that is already set is kept.
                    if (relPatientMedication.MedicationSIG.IsDBNullValue("ProviderUid"))
                    {
                        relPatientMedication.MedicationSIG.ProviderUid = relVisitMedication.MedicationSIG.ProviderUid;
                    }
                    relPatientMedication.RelVisitMedicationUid = relVisitMedication.RelVisitMedicationUid;
                    // Start and stop dates are recalculated on the visit SIG only when it has SIG
                    // detail rows. They are always recalculated on the new SIG.
                    if (relVisitMedication.MedicationSIG != null && relVisitMedication.MedicationSIG.SIGDetailMedicationSIG != null && relVisitMedication.MedicationSIG.SIGDetailMedicationSIG.Count > 0)
                    {
                        sigwriter.SetOverallStartStopDates(relVisitMedication.MedicationSIG);
                    }
                    sigwriter.SetOverallStartStopDates(relPatientMedication.MedicationSIG);

                    relVisitMedication.RelPatientMedicationRelVisitMedication?.Add(relPatientMedication);
                    relPatientMedication.UpdateCompleted(null);
                }
            }
            return relPatientMedication;
        }
        /// <summary>
        /// Turns an "Accept" into "Accept with changes" in two cases: no requested-medication index
        /// was chosen, or CanAccept rejects the chosen option. Items that are denied or already
        /// coded 2 are left untouched, as are accepts that pass CanAccept. Both ChangeRx methods
        /// call this before they branch on the code.
        /// </summary>
        private static void SetAcceptWithChangesRequest(ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid)
        {
            if (changeRxItem.AcceptChangeRequest == AcceptRx)
            {
                if (!changeRxItem.AcceptChangeRequestIndex.HasValue)
                {
                    changeRxItem.AcceptChangeRequest = AcceptWithChanges;
                }
                else
                {
                    if (!CanAccept(objectContext, changeRxItem, patientUid))
                    {
                        changeRxItem.AcceptChangeRequest = AcceptWithChanges;
                    }
                }
            }
        }
        #endregion RefReq/RefRes/RxFillSTatus

        #region OutBound ChangeRx

        /// <summary>
        /// Builds the local records for every non-denied change item in msg and returns the single
        /// visit that holds them. It returns null when every item is denied or there are no items.
        /// </summary>
        public static Visit CreateChangeRxMedications(Message_Electronic_Rx_Change_Request msg, Guid patientUid, Guid currentUserGuid, PRMServerContext serverContext, string customerNumber, ConsentParameters consentParameters)
        {
            //We are not going to call sendCancelRx becuause we are handling that below specific to changerx
            IDelegateSecurityService security = new ChangeRxDelegateSecurityService();
            ISigwriterService sigwriter = new SigwriterService(security);
            IVisitRxService visitRxService = new VisitRxService(security);
            IRxDiscontinueCancelService rxDiscontinueCancelService = new RxDiscontinueCancelService(sigwriter);
            // Stays Guid.Empty until the first non-denied item creates the visit; the return
            // statement relies on this.
            var guid = Guid.Empty;

            using (ObjectContext objectContext = msg.Context.CreateChildContext("SendChangeRx"))
            {
                Visit visit = null;
                for (int i = 0; i < msg.MessageDataXML.ChangeRxItems.Count; i++)
                {
                    MessageChangeRxData.ChangeRxItem changeRxItem = msg.MessageDataXML.ChangeRxItems[i];

                    // Validation runs on each item before any records are made for it. The first
                    // failure throws with that item's ValidationErrors, and SaveChanges below is
                    // skipped.
                    if (!ValidateChangeRx(msg.Context, changeRxItem, patientUid, currentUserGuid))
                    {
                        throw new Exception("ChangeRx does not validate:  " + string.Join("; ", changeRxItem.ValidationErrors) + "; ");
                    }
                    // AcceptChangeRequest is read through .Value here, so every item needs a
                    // response code by this point.
                    if (changeRxItem.AcceptChangeRequest.Value != DenyRx) //ignore accepted or as requested
                    {
                        SetAcceptWithChangesRequest(msg.Context, changeRxItem, patientUid);

                        // One visit is created lazily and shared by all accepted items. It is a
                        // completed refill visit dated today, and its provider, rendering provider
                        // and service site come from the first non-denied item.
                        if (visit == null)
                        {
                            guid = Guid.NewGuid();
                            VisitFactory visitFactory = new VisitFactory(objectContext);
                            visit = visitFactory.CreateObject(guid);
                            visit.VisitDate = DateTime.Now.Date;
                            visit.PatientUid = patientUid;
                            visit.CompletedDate = DateTime.Now.Date;
                            visit.IsCompleted = true;
                            visit.VisitTypeUid = SystemGuid.VisitType_Refill;
                            visit.ProviderUid = changeRxItem.ProviderUid;
                            visit.RenderingProviderUid = changeRxItem.ProviderUid;
                            visit.ServiceSiteUid = changeRxItem.ServiceSiteUid;
                        }

                        // The item's stored VisitPrescription is deserialized and added to the
                        // visit through the visit Rx service. A failed result throws, so the whole
                        // batch is left unsaved.
                        var sigwriterResultsDto = DeserializeVisitPrescriptionDto(changeRxItem.VisitPrescription);
                       
                        var result = visitRxService.AddPrescription(objectContext, currentUserGuid, consentParameters, serverContext,
                            customerNumber, new NorsaviaClientUtil(), visit, sigwriterResultsDto);
                        if (!result.IsSuccess)
                        {
                            throw new Exception("ChangeRx does not validate:  " + result.GetErrorDescription() + "; ");
                        }
                        RelVisitMedicationFactory factory = new RelVisitMedicationFactory(objectContext);
                        RelVisitMedication relVisitMedication = factory.FindObject(result.Result.RelVisitMedicationUid);

                        // These uids are written back onto the item; SendChangeRx later looks up
                        // the visit medication through RelVisitMedicationUid.
                        changeRxItem.VisitUid = visit.VisitUid;
                        changeRxItem.RelVisitMedicationUid = relVisitMedication.RelVisitMedicationUid;
                        ProviderFactory providerFactory = new ProviderFactory(relVisitMedication.Context);
                        Provider prescriber = providerFactory.FindObject(changeRxItem.ProviderUid);

                        // The provider directory entry for the prescriber at the item's service
                        // site supplies the prescriber address and is preferred for the DEA and
                        // SSN values.
                        ProviderDirectory providerDir = ProviderDirectory.GetProviderDirectory(prescriber, changeRxItem.ServiceSiteUid);

                        // Because SetAcceptWithChangesRequest ran above, only accepts that kept
                        // code 1 reach this branch. The requested-values XML is built only for
                        // them.
                        if (changeRxItem.AcceptChangeRequest == AcceptRx)//only override when "Accepted" no need for overriding when "As Requested"
                        {
                            // DEA and SSN come from the provider directory when it has them and
                            // otherwise from the selected requested medication. Patient, drug,
                            // quantity and direction fields come from the requested option. Dates,
                            // refill quantity and pharmacy notes come from the newly written SIG,
                            // and RefillQualifier is always the literal "R".
                            XDocument xelePrescription = XDocument.Parse("<MedicationRequestedValues/>");
                            xelePrescription.Root.Add(
                                new XElement("PrescriberDEANumber", Scrub(!String.IsNullOrEmpty(providerDir.DEANumber) ? providerDir.DEANumber : changeRxItem.SelectedMedicationRequested_PrescriberDEANumber())),
                                new XElement("PrescriberSocialSecurity", Scrub(!String.IsNullOrEmpty(providerDir.SocialSecurityStripDashes) ? providerDir.SocialSecurityStripDashes : changeRxItem.SelectedMedicationRequested_PrescriberSocialSecurityNumber())),
                                new XElement("PrescriberLastName", Scrub(changeRxItem.SelectedMedicationRequested_PrescriberLastName())),
                                new XElement("PrescriberFirstName", Scrub(changeRxItem.SelectedMedicationRequested_PrescriberFirstName())),
                                new XElement("PrescriberAddressLine1", Scrub(providerDir.Address.Address1)),
                                new XElement("PrescriberAddressLine2", Scrub(providerDir.Address.Address2)),
                                new XElement("PrescriberCity", Scrub(providerDir.Address.City)),
                                new XElement("PrescriberState", Scrub(providerDir.Address.State)),
                                new XElement("PrescriberZipCode", Scrub(providerDir.Address.Zip)),
                                new XElement("PatientLastName", Scrub(changeRxItem.SelectedMedicationRequested_PatientLastName())),
                                new XElement("PatientFirstName", Scrub(changeRxItem.SelectedMedicationRequested_PatientFirstName())),
                                new XElement("PatientAddressLine1", Scrub(changeRxItem.SelectedMedicationRequested_PatientAddressLine1())),
                                new XElement("PatientAddressLine2", Scrub(changeRxItem.SelectedMedicationRequested_PatientAddressLine2())),
                                new XElement("PatientCity", Scrub(changeRxItem.SelectedMedicationRequested_PatientCity())),
                                new XElement("PatientState", Scrub(changeRxItem.SelectedMedicationRequested_PatientStateProvince())),
                                new XElement("PatientZipCode", Scrub(changeRxItem.SelectedMedicationRequested_PatientPostalCode())),
                                new XElement("DrugDescription", Scrub(changeRxItem.SelectedMedicationRequested_DrugDescription())),
                                new XElement("DrugStrength", Scrub(changeRxItem.SelectedMedicationRequested_Strength())),
                                new XElement("Quantity", Scrub(changeRxItem.SelectedMedicationRequested_Quantity())),
                                new XElement("Directions", Scrub(changeRxItem.SelectedMedicationRequested_Directions())),
                                new XElement("WrittenDate", Scrub(relVisitMedication.MedicationSIG.WrittenDate)),
                                new XElement("EffectiveDate", Scrub(relVisitMedication.MedicationSIG.EarliestFillDate)),
                                new XElement("RefillQualifier", Scrub("R")),
                                new XElement("RefillQuantity", Scrub(relVisitMedication.MedicationSIG.RefillQuantity)),
                                new XElement("PharmacyNotes", Scrub(relVisitMedication.MedicationSIG.DetailFillInstructions)),
                                new XElement("PrescriberMiddleName", Scrub(changeRxItem.SelectedMedicationRequested_PrescriberMiddleName())),
                                new XElement("PatientBirthdate", Scrub(changeRxItem.SelectedMedicationRequested_PatientBirthdate())),
                                new XElement("PatientGenderCode", Scrub(changeRxItem.SelectedMedicationRequested_PatientGenderCode())),
                                new XElement("UOM", Scrub(RxMessageCodes.NCPDP_QuantityUnitOfMeasure_Terminology(changeRxItem.SelectedMedicationRequested_UOM()))),
                                new XElement("DaysSupply", Scrub(changeRxItem.SelectedMedicationRequested_DaysSupply())));
                            // The XML is stored on the eRx request, and the message type is set to
                            // ChangeRx so this medication is sent as a change response rather than
                            // a new prescription.
                            relVisitMedication.eRxRequest.MedicationDataValue = xelePrescription.ToString();
                            relVisitMedication.eRxRequest.eRxMessageTypeUid = SystemGuid.ChangeRxMessageType;
                        }
                        else if (!String.IsNullOrEmpty(relVisitMedication?.eRxRequest?.MedicationDataValue))//if they chose As Requested then remove any previous prescriber updates if any
                        {
                            // For any other non-denied code, earlier requested values are cleared,
                            // and the drug name is reloaded from the drug search view by the SIG's
                            // FDB_MEDID. The name is changed only when that lookup returns a row.
                            relVisitMedication.eRxRequest.MedicationDataValue = null;

                            //We need to fetch the name from FDB and not use simplefdb from hold or order rx
                            ViewSearchDrugsAndSigsFactory viewRxNameFactory = new ViewSearchDrugsAndSigsFactory(objectContext);
                            var list = viewRxNameFactory.FetchEntityList("LoadViewSearchDrugsAndSigs_UID", new object[] { "@uidlist", relVisitMedication.MedicationSIG.FDB_MEDID.ToGuid().ToString() });
                            if (list.Count > 0)
                            {
                                relVisitMedication.MedicationSIG.Name = list[0].DescDisplay;
                            }
                        }

                        // The original patient medication named in the change request is
                        // discontinued only when CanDiscontinueRxMedication allows it. The reasons
                        // list it returns is not used, and a refusal does not stop processing.
                        RelPatientMedication originalRelPatientMedication = new RelPatientMedicationFactory(objectContext).FindObject(changeRxItem.RelPatientMedicationUid);
                        List<string> dummy;
                        if (rxDiscontinueCancelService.CanDiscontinueRxMedication(originalRelPatientMedication, visit, out dummy))
                        {
                            // Discontinuation uses the original medication's own visit and that
                            // visit's date, with an empty drug-reaction list.
                            rxDiscontinueCancelService.DiscontinueRxMedication(objectContext, originalRelPatientMedication, originalRelPatientMedication.RelVisitMedication.Visit, Guid.Parse("CF0828C4-4EF1-4EAA-97B0-DF0134FD6F3F"), "Rx Change",
                                ((VisitBase)originalRelPatientMedication.RelVisitMedication.Visit).VisitDate, new List<AppService.Core.Models.FNC.Rx.DrugReactionDto>());
                        }

                        // Marks the message data as changed so the uids and codes set on the item
                        // above are carried with the message when it is saved.
                        msg.MessageDataXML.SetChanged();
                    }
                }
                // All items are saved together in one SaveChanges call after the loop, and only
                // when something changed.
                if (objectContext.HasChanges)
                {
                    objectContext.SaveChanges(true);
                }
            }
            // The visit is fetched again through msg.Context because it was created in the child
            // context, which is disposed when the using block ends.
            return guid == Guid.Empty ? null : new VisitFactory(msg.Context).FindObject(guid);
        }

        /*NCPDP Spec 10.6:
         7.2 Prescriber-initiated Denial with a New Prescription
        After receiving the request with the change request type of Directed, the pharmacy may perform additional checks (e.g. check
        for duplicate therapy) and determine the best course of action on behalf of the patient. If the new prescription is successful,
        the pharmacy should respond with a Denied with a New Prescription Authorized change response type. Otherwise, if the
        pharmacy decides the new prescription is inappropriate for some reason, the pharmacy may respond with Denial with no
        Authorization.*/
        public static void SendChangeRx(Message_Electronic_Rx_Change_Request msg, Guid patientUid, Guid currentUserGuid)
        {
            // Every item gets an outbound transmission, including denied ones. Only non-denied
            // items touch their visit medication, so CreateChangeRxMedications must already have
            // set RelVisitMedicationUid on those items.
            using (ObjectContext objectContext = msg.Context.CreateChildContext("SendChangeRx"))
            {
                for (int i = 0; i < msg.MessageDataXML.ChangeRxItems.Count; i++)
                {
                    MessageChangeRxData.ChangeRxItem changeRxItem = msg.MessageDataXML.ChangeRxItems[i];

                    if (!ValidateChangeRx(msg.Context, changeRxItem, patientUid, currentUserGuid))
                    {
                        throw new Exception("ChangeRx does not validate:  " + string.Join("; ", changeRxItem.ValidationErrors) + "; ");
                    }
                    // The reply is tied to the original request: its MessageID becomes
                    // RelatesToMessageID, and its PrescriberOrderNumber is used unless a later
                    // branch replaces it.
                    msg.PersonUid = patientUid;
                    changeRxItem.SubmitByUid = currentUserGuid; //This is so when Senders Clinical marks it resolved it will include submit by uid in the notification
                    changeRxItem.RelatesToMessageID = changeRxItem.RequestInfo.MessageID;
                    changeRxItem.PrescriberOrderNumber = changeRxItem.RequestInfo.PrescriberOrderNumber;

                    //NCPDP Standards Base V10.6 
                    //2.1.2.2 Completion of More Than One Prescription prescriber order number uniqueness issue, use transdmissionoutboundid for transmission uid and prescriber order number
                    TransmissionOutboundFactory transmissionOutboundFactory = new TransmissionOutboundFactory(objectContext);
                    TransmissionOutbound transmissionOutbound = transmissionOutboundFactory.CreateObject();
                    transmissionOutbound.TransmissionType = "CHGRES";
                    transmissionOutbound.ForeignObjectUid = msg.MessageUid;
                    // The control XML records the message uid and the item's position. For the
                    // first item, i is 0, giving <ChangeRxIndex>0</ChangeRxIndex>, which
                    // identifies which ChangeRxItems entry this transmission answers.
                    transmissionOutbound.TransmissionControlXML = string.Format("<ChangeRx><MessageUid>{0}</MessageUid><ChangeRxIndex>{1}</ChangeRxIndex></ChangeRx>", msg.MessageUid.ToString(), i);
                    transmissionOutbound.LastModifiedDate = DateTime.Now;

                    //Denied requests do not have to send anything through transmission comm
                    if (changeRxItem.AcceptChangeRequest == AcceptRx || changeRxItem.AcceptChangeRequest == DenyWithNewRx || changeRxItem.AcceptChangeRequest == AcceptWithChanges)
                    {
                        RelVisitMedicationFactory factory = new RelVisitMedicationFactory(objectContext);
                        RelVisitMedication relVisitMedication = factory.FindObject(changeRxItem.RelVisitMedicationUid);

                        // A medication waiting on a controlled-drug signature first goes through
                        // ePrescribeStatus. After that, anything not in the queue-for-transmission
                        // status throws, and none of the items are saved.
                        if (relVisitMedication.eRxStatusUid == SystemGuid.eRxControlledDrugRequiresSignatureUid)
                        {
                            ePrescribeStatus(relVisitMedication, true); 
                        }

                        if (relVisitMedication.eRxStatusUid != SystemGuid.eRxQueueForTransmissionStatusUid)
                        {
                            //this should only be queued for transmission
                            throw new Exception("Medications not marked ready for electronic transmission: " + relVisitMedication.eRxStatusUid.ToString());
                        }

                        // The accept code is normalised again, because the branch below depends on
                        // whether it became 2. AddVisitToPatientMedication then creates the
                        // patient medication if one is not already linked.
                        SetAcceptWithChangesRequest(msg.Context, changeRxItem, patientUid);
                        AddVisitToPatientMedication(relVisitMedication);

                        //only care about g code for this type of message for now
                        if (changeRxItem.AcceptChangeRequest == AcceptWithChanges && changeRxItem?.RxMessageFromChangeRxRequest?.Body?.ChangeRequestType == "G")
                        {
                            // The item's visit-medication link is cleared, and the prescriber
                            // order number comes from the request rather than from the
                            // transmission uid.
                            changeRxItem.RelVisitMedicationUid = Guid.Empty;
                            changeRxItem.PrescriberOrderNumber = changeRxItem.RequestInfo.PrescriberOrderNumber;

                            //send cancel rx for original item
                            List<string> dummy;
                            RelPatientMedication originalRelPatientMedication = new RelPatientMedicationFactory(relVisitMedication.Context).FindObject(changeRxItem.RelPatientMedicationUid);
                            // A cancel is sent for the original medication only when
                            // CanCancelRxMedication allows it. The reasons list is ignored.
                            if (CanCancelRxMedication(originalRelPatientMedication, out dummy))
                            {
                                SendCancelRx(originalRelPatientMedication, changeRxItem.PharmacyUid, changeRxItem.ProviderUid, changeRxItem.SupervisingProviderUid, 
                                    currentUserGuid, changeRxItem.ServiceSiteUid);
                            }

                            relVisitMedication.Prescribed = false; //auto print does not work correctly if it is set to true unless special circumstances
                            // The new prescription is submitted as a one-item list on its visit.
                            SubmitERx(relVisitMedication.Visit, currentUserGuid, new List<RelVisitMedication> { relVisitMedication }, true);

                            eRxOutboundFactory eRxOutboundFactory = new eRxOutboundFactory(relVisitMedication.Context);
                            // The outbound new-prescription record for this medication is found by
                            // message type and medication. It must have been modified within the
                            // last day and not yet be marked as successfully transmitted. When
                            // found, it is linked to this transmission by the transmission uid in
                            // "N" format (32 hex digits, no dashes).
                            eRxOutbound newRx = eRxOutboundFactory.FindFirst("eRxMessageTypeUid = {0} and RelVisitMedicationUid = {1} and LastModifiedDate > {2} and Processed != {3}",
                                SystemGuid.eRxMessageType_new_rx, relVisitMedication.RelVisitMedicationUid, DateTime.Now.AddDays(-1), (int)eRxOutbound.ProcessedRxMessage.MessageSuccessfullyTransmitted);
                            if (newRx != null)
                            {
                                newRx.TransmissionConfigurationUid = SystemGuid.eRxMessageType_new_rx;
                                newRx.RelatesToMessageID = transmissionOutbound.TransmissionOutboundUid.ToString("N");
                            }
                        }
                        else
                        {
                            // Every other accepted item uses this item's transmission uid, in "N"
                            // format, as its prescriber order number. The medication is queued for
                            // transmission and any previous status message is cleared.
                            changeRxItem.PrescriberOrderNumber = transmissionOutbound.TransmissionOutboundUid.ToString("N");
                            relVisitMedication.Status = RelVisitMedication.Statuss.QueuedForTransmission;
                            relVisitMedication.SetProperty("StatusMessage", null);
                        }
                    }
                    // This runs for denied items as well, so their RelatesToMessageID,
                    // PrescriberOrderNumber and SubmitByUid are saved with the message.
                    msg.MessageDataXML.SetChanged();
                }
                if (objectContext.HasChanges)
                {
                    objectContext.SaveChanges(true);
                }
            }
        }

    }

    #endregion
}

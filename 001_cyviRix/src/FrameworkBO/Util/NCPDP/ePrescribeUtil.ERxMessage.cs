/*
 * Turns one medication order into an outbound new-prescription record and marks the order
 * prescribed, by fax or electronically. The fax route needs a fax number on the pharmacy, checks
 * only the patient's birth date, gender and zip code, and builds a fax queue entry. The electronic
 * route copies the signer and digital-signature data, validates the built XML, and checks the
 * patient's SSN and field lengths. Both routes write pharmacy and id attributes onto the caller's
 * XML node before a deep copy of it is handed to the SIG detail. Both mark the order prescribed
 * before validating, and validation failures return early with error status set.
 */
using System;
using System.Xml;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.NCPDP
{
    public partial class ePrescribeUtil
    {
        /// <summary>
        /// Fills xmlNode and creates one eRxOutbound for rvm, then leaves the outcome on rvm's
        /// status fields rather than returning it. sequentialNumberPassedIn is copied only into the
        /// fax queue entry. assignRelVisitMedicationUid2eRxOutboundUid is read only on the
        /// electronic route, where it lets the outbound record reuse the medication's uid.
        /// </summary>
        public static void GenerateERxMessage(RelVisitMedication rvm, System.Xml.XmlNode xmlNode, int sequentialNumberPassedIn, bool assignRelVisitMedicationUid2eRxOutboundUid = false)
        {
            // Orders already marked prescribed are skipped, so a second call for the same order
            // does nothing. Orders for which ePrescribeStatus returns false are also skipped; it
            // runs with validation bypassed.
            if (rvm.Prescribed || !ePrescribeStatus(rvm, bypassValidation: true))
            {
                return;
            }

            // Fax orders branch here; every other order takes the electronic route in the else
            // block below.
            if (rvm.IsePrescribingTypeFax)
            {
                // Phone1, Phone2 and Phone3 are checked in that order, and the first one typed as
                // fax wins. For example, if Phone1 is voice and both Phone2 and Phone3 are fax,
                // Phone2's number is used.
                Phone faxPhone = null;
                if (rvm.Pharmacy.Phone1 != null &&
                    rvm.Pharmacy.Phone1.PhoneTypeUid == SystemGuid.PhoneType_Fax)
                {
                    faxPhone = rvm.Pharmacy.Phone1;
                }
                else if (rvm.Pharmacy.Phone2 != null &&
                 rvm.Pharmacy.Phone2.PhoneTypeUid == SystemGuid.PhoneType_Fax)
                {
                    faxPhone = rvm.Pharmacy.Phone2;
                }
                else if (rvm.Pharmacy.Phone3 != null &&
                 rvm.Pharmacy.Phone3.PhoneTypeUid == SystemGuid.PhoneType_Fax)
                {
                    faxPhone = rvm.Pharmacy.Phone3;
                }

                // With no fax-typed phone, the whole fax block is skipped and the method returns
                // with nothing created and rvm left unchanged.
                if (faxPhone != null)
                {
                    ListeRxMessageTypeFactory eRxMessageTypeFact =
                        new cyviRix.Prm.BusinessObject.ListeRxMessageTypeFactory(rvm.Context);
                    // The message type is looked up by its "new_rx" tag, and its uid is stored on
                    // the outbound record below.
                    ListeRxMessageType eRxMessageType = eRxMessageTypeFact.FindFirst("Tag = {0}", "new_rx");

                    ((XmlElement)xmlNode).SetAttribute("ExternalID", rvm.Pharmacy.MasterPharmacy.PharmacyClearinghouse.ExternalID);
                    // The clearinghouse ExternalID and the pharmacy child node must be on xmlNode
                    // before the deep clone is handed to the SIG detail, or the clone would lack
                    // them.
                    xmlNode.AppendChild(rvm.Pharmacy.MasterPharmacy.CreatePharmacyERxNode(xmlNode.OwnerDocument));

                    // The first SIG detail of the medication's SIG is the one that builds the
                    // message, so the SIG needs at least one detail.
                    SIGDetail sigDetail = rvm.MedicationSIG.SIGDetailMedicationSIG[0];

                    eRxOutboundFactory eRxOutboundFact = new eRxOutboundFactory(rvm.Context);
                    // The fax route always takes the factory's default uid; the caller's flag that
                    // can reuse the medication uid is not read here.
                    eRxOutbound eRxOutbound = eRxOutboundFact.CreateObject();

                    ((XmlElement)xmlNode).SetAttribute("uid", eRxOutbound.eRxOutboundUid.ToString());

                    eRxOutbound.ProviderUid = rvm.Visit.ProviderUid;
                    eRxOutbound.PharmacyClearinghouseUid = rvm.Pharmacy.MasterPharmacy.PharmacyClearinghouseUid;
                    eRxOutbound.PharmacyUid = rvm.MedicationSIG.PharmacyUid;
                    eRxOutbound.VisitUid = rvm.VisitUid;
                    eRxOutbound.RelVisitMedicationUid = rvm.RelVisitMedicationUid;
                    eRxOutbound.eRxMessageTypeUid = eRxMessageType.eRxMessageTypeUid;
                    // A linked refill request with a non-empty outbound uid takes priority: its
                    // uid becomes the related message id as 32 hex digits with no hyphens ("N"
                    // format). Otherwise PMBCMessageID is used if it is non-empty, and if neither
                    // applies RelatesToMessageID stays unset.
                    if (rvm.MessageERxRefillRequestRelVisitMedication.Count > 0 &&
                            rvm.MessageERxRefillRequestRelVisitMedication[0].eRxOutboundUid != Guid.Empty)
                    {
                        eRxOutbound.RelatesToMessageID = rvm.MessageERxRefillRequestRelVisitMedication[0].eRxOutboundUid.ToString("N");
                    }
                    else if (!string.IsNullOrEmpty(rvm.FormularyXML.PMBCMessageID))
                    {
                        eRxOutbound.RelatesToMessageID = rvm.FormularyXML.PMBCMessageID;
                    }
                    // The order number is the outbound uid in "N" format, and the same value
                    // becomes the dlgRef attribute. Both, together with the uid attribute, are set
                    // before the clone so the SIG detail sees them.
                    eRxOutbound.OrderNumber = eRxOutbound.eRxOutboundUid.ToString("N");
                    eRxOutbound.OrderDateTime = eRxOutbound.LastModifiedDate;
                    ((XmlElement)xmlNode).SetAttribute("dlgRef", eRxOutbound.OrderNumber);

                    //create and set new rx’s request instance uid
                    sigDetail.GenerateERxMessage(eRxOutbound, rvm.MedicationSIG.AuthorCode, xmlNode.CloneNode(true));

                    // Unlike the electronic route, the fax route records which SIG detail produced
                    // the message.
                    eRxOutbound.SIGDetailUid = sigDetail.SIGDetailUid;
                    // The outbound is marked processed and unsuccessful, and the order prescribed,
                    // before any check runs. A failed check below therefore leaves it in that
                    // state, and the entry check skips the order on later calls.
                    eRxOutbound.Processed = true;
                    eRxOutbound.Successful = false;
                    rvm.Prescribed = true;

                    //patient's birthdate is required for faxes
                    if (rvm.Visit.Patient.Person.IsDBNullValue("Birthdate"))
                    {
                        // Each fax check stores its message on the outbound and on
                        // rvm.StatusMessage and flags failed validation. The order is still left
                        // as ePrescribeQueued, where the electronic route uses
                        // ePrescribeSendingError, and no fax queue entry is created.
                        eRxOutbound.SendResponse = "Patient's date of birth is required";
                        eRxOutbound.CreateSendFaxErrorMessage();
                        rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                        rvm.Status = RelVisitMedication.Statuss.ePrescribeQueued;
                        rvm.StatusMessage = eRxOutbound.SendResponse;

                        return;
                    }
                    //patient's gender is required for faxes
                    else if (rvm.Visit.Patient.Person.Gender == null)
                    {
                        eRxOutbound.SendResponse = "Patient's gender is required";
                        eRxOutbound.CreateSendFaxErrorMessage();
                        rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                        rvm.Status = RelVisitMedication.Statuss.ePrescribeQueued;
                        rvm.StatusMessage = eRxOutbound.SendResponse;

                        return;
                    }
                    //patient's zip code is required for faxes
                    else if (rvm.Visit.Patient.Person.Address1.IsEmpty ||
                        string.IsNullOrEmpty(rvm.Visit.Patient.Person.Address1.Zip))
                    {
                        eRxOutbound.SendResponse = "Patient's zip code is required";
                        eRxOutbound.CreateSendFaxErrorMessage();
                        rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                        rvm.Status = RelVisitMedication.Statuss.ePrescribeQueued;
                        rvm.StatusMessage = eRxOutbound.SendResponse;

                        return;
                    }

                    // All fax checks passed, so Processed is reset and Successful is cleared to
                    // null, marking the outbound as pending rather than failed.
                    eRxOutbound.Processed = false;
                    eRxOutbound.SetProperty("Successful", null);
                    rvm.FulfillmentMethod = RelVisitMedication.FulfillmentMethods.Fax;
                    rvm.FulfillmentDateTime = System.DateTime.Now;
                    rvm.FormularyXML.DeliveryMethod = "F";
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeQueued;
                    rvm.SetProperty("StatusMessage", null);
                    //queue transmission
                    FaxQueueFactory faxQueueFactory = new FaxQueueFactory(rvm.Context);
                    FaxQueue faxQueue = faxQueueFactory.CreateObject();
                    // The fax number is "1" plus the stored number with "(", ")" and "-" removed;
                    // spaces and other characters are kept. For example, "(555)123-4567" becomes
                    // "15551234567", while "(555) 123-4567" becomes "1555 1234567".
                    faxQueue.FaxNumber = "1" +
                        faxPhone.PhoneNumber.Replace("(", "").Replace(")", "").Replace("-", "");
                    faxQueue.FaxReceipientName = rvm.Pharmacy.Name;
                    faxQueue.FaxType = "Rx";
                    faxQueue.SequentialNumber = sequentialNumberPassedIn;
                    faxQueue.VisitUid = rvm.VisitUid;
                    faxQueue.PatientUid = rvm.Visit.PatientUid;
                    faxQueue.UserUid = rvm.Visit.ProviderUid;
                    // The queue entry carries the outbound uid as its Parameters text, which is
                    // how the queued fax points back to the outbound record.
                    faxQueue.Parameters = eRxOutbound.eRxOutboundUid.ToString();
                    //must find cover sheet
                    ListFaxCoverSheet defaultFaxCoverSheet = GetDefaultCoverSheet(rvm, rvm.Visit.ServiceSiteUid);
                    // The service site's default cover sheet is used when one is found; otherwise
                    // FaxCoverSheetUid is set to Guid.Empty.
                    if (defaultFaxCoverSheet != null)
                    {
                        faxQueue.FaxCoverSheetUid = defaultFaxCoverSheet.FaxCoverSheetUid;
                    }
                    else
                    {
                        faxQueue.FaxCoverSheetUid = Guid.Empty;
                    }
                }
            }
            else
            {
                // The electronic route repeats the fax route's message-type lookup, pharmacy node
                // and id setup, then adds signer and signature data and a longer list of checks.
                ListeRxMessageTypeFactory eRxMessageTypeFact =
                    new cyviRix.Prm.BusinessObject.ListeRxMessageTypeFactory(rvm.Context);
                ListeRxMessageType eRxMessageType = eRxMessageTypeFact.FindFirst("Tag = {0}", "new_rx");

                ((XmlElement)xmlNode).SetAttribute("ExternalID", rvm.Pharmacy.MasterPharmacy.PharmacyClearinghouse.ExternalID);
                xmlNode.AppendChild(rvm.Pharmacy.MasterPharmacy.CreatePharmacyERxNode(xmlNode.OwnerDocument));

                SIGDetail sigDetail = rvm.MedicationSIG.SIGDetailMedicationSIG[0];

                eRxOutboundFactory eRxOutboundFact = new eRxOutboundFactory(rvm.Context);
                // The medication's uid is reused as the outbound uid only when the order is not
                // marked prescribed and the caller passed true, so the two records share one id.
                // In every other case a new Guid is used.
                eRxOutbound eRxOutbound = eRxOutboundFact.CreateObject((rvm.Prescribed == false && assignRelVisitMedicationUid2eRxOutboundUid) ?
                    rvm.RelVisitMedicationUid :
                    Guid.NewGuid());
                ((XmlElement)xmlNode).SetAttribute("uid", eRxOutbound.eRxOutboundUid.ToString());

                eRxOutbound.ProviderUid = rvm.Visit.ProviderUid;
                eRxOutbound.PharmacyClearinghouseUid = rvm.Pharmacy.MasterPharmacy.PharmacyClearinghouseUid;
                eRxOutbound.PharmacyUid = rvm.MedicationSIG.PharmacyUid;
                eRxOutbound.VisitUid = rvm.VisitUid;
                eRxOutbound.RelVisitMedicationUid = rvm.RelVisitMedicationUid;
                eRxOutbound.eRxMessageTypeUid = eRxMessageType.eRxMessageTypeUid;
                if (rvm.MessageERxRefillRequestRelVisitMedication.Count > 0 &&
                        rvm.MessageERxRefillRequestRelVisitMedication[0].eRxOutboundUid != Guid.Empty)
                {
                    eRxOutbound.RelatesToMessageID = rvm.MessageERxRefillRequestRelVisitMedication[0].eRxOutboundUid.ToString("N");
                }
                else if (!string.IsNullOrEmpty(rvm.FormularyXML.PMBCMessageID))
                {
                    eRxOutbound.RelatesToMessageID = rvm.FormularyXML.PMBCMessageID;
                }

                // The leading "//" makes the XPath search the whole owner document from its root,
                // not just xmlNode. The first agent element with a non-empty uid sets SubmitByUid,
                // and new Guid throws if that text is not Guid-shaped.
                XmlNode agent = xmlNode.SelectSingleNode("//agent");
                if (agent != null &&
                    agent.Attributes["uid"] != null &&
                    !string.IsNullOrEmpty(agent.Attributes["uid"].Value))
                {
                    eRxOutbound.SubmitByUid = new Guid(agent.Attributes["uid"].Value);
                }

                // The three digital-signature values are copied unchanged from the medication to
                // the outbound record; the fax route copies none of them.
                eRxOutbound.DigitalSignatureSignatureValue = rvm.DigitalSignatureSignatureValue;
                eRxOutbound.DigitalSignatureDigestValue = rvm.DigitalSignatureDigestValue;
                eRxOutbound.DigitalSignatureX509Data = rvm.DigitalSignatureX509Data;

                // As on the fax route, the order number and dlgRef are the outbound uid in "N"
                // format, set before the clone below.
                eRxOutbound.OrderNumber = eRxOutbound.eRxOutboundUid.ToString("N");
                eRxOutbound.OrderDateTime = eRxOutbound.LastModifiedDate;
                ((XmlElement)xmlNode).SetAttribute("dlgRef", eRxOutbound.OrderNumber);

                //create and set new rx’s request instance uid
                sigDetail.GenerateERxMessage(eRxOutbound, rvm.MedicationSIG.AuthorCode, xmlNode.CloneNode(true));

                // As on the fax route, the record is marked failed and the order prescribed before
                // validation, so an early return keeps both flags. Only a full pass reaches the
                // reset at the end of the method.
                eRxOutbound.Processed = true;
                eRxOutbound.Successful = false;
                rvm.Prescribed = true;

                //validation
                eRxMessageXML eRxMessageXML = new eRxMessageXML();
                string eRxStatusUidOut = "";
                string msgOut = "";
                // The checks run in sequence and the first failure wins. ValidateNewRX looks at
                // xmlNode itself, not the clone, and its message reaches only the outbound's
                // SendResponse; the later checks also copy their message to rvm.StatusMessage.
                // msgOut is reused by the SSN check.
                if (!eRxMessageXML.ValidateNewRX((System.Xml.XmlElement)xmlNode, ref eRxStatusUidOut, ref msgOut))
                {
                    eRxOutbound.SendResponse = msgOut;
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    return;
                }
                //patient's birthdate is required
                else if (rvm.Visit.Patient.Person.IsDBNullValue("Birthdate"))
                {
                    eRxOutbound.SendResponse = "Patient's date of birth is required";
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                //patient's gender is required
                else if (rvm.Visit.Patient.Person.Gender == null)
                {
                    eRxOutbound.SendResponse = "Patient's gender is required";
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                else if (!rvm.Visit.Patient.Person.IsDBNullValue("SocialSecurityNumber") &&
                    !eRxMessageXML.ValidatePatientSSN(rvm.Visit.Patient.Person.SocialSecurityNumber, ref msgOut))
                {
                    // The SSN is checked only when the field is not DB null, so a missing SSN
                    // passes and only a present but rejected one fails here.
                    eRxOutbound.SendResponse = msgOut;
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                //patient's zip code is required
                else if (rvm.Visit.Patient.Person.Address1.IsEmpty ||
                    string.IsNullOrEmpty(rvm.Visit.Patient.Person.Address1.Zip))
                {
                    eRxOutbound.SendResponse = "Patient's zip code is required";
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                else if (!rvm.Visit.Patient.Person.IsDBNullValue("Prefix") &&
                    rvm.Visit.Patient.Person.Prefix.Length > 10)
                {
                    // Each length check runs only when its field is not DB null. Prefix and suffix
                    // may be up to 10 characters and each name up to 35, so a 36-character last
                    // name fails while a 35-character one passes.
                    eRxOutbound.SendResponse = string.Format("Patient's title is too long.  The maximum length allowed for ePrescribing is 10 characters.");
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                else if (!rvm.Visit.Patient.Person.IsDBNullValue("FirstName") &&
                    rvm.Visit.Patient.Person.FirstName.Length > 35)
                {
                    eRxOutbound.SendResponse = string.Format("Patient's first name is too long.  The maximum length allowed for ePrescribing is 35 characters.");
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                else if (!rvm.Visit.Patient.Person.IsDBNullValue("MiddleName") &&
                    rvm.Visit.Patient.Person.MiddleName.Length > 35)
                {
                    eRxOutbound.SendResponse = string.Format("Patient's middle name is too long.  The maximum length allowed for ePrescribing is 35 characters.");
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                else if (!rvm.Visit.Patient.Person.IsDBNullValue("LastName") &&
                    rvm.Visit.Patient.Person.LastName.Length > 35)
                {
                    eRxOutbound.SendResponse = string.Format("Patient's last name is too long.  The maximum length allowed for ePrescribing is 35 characters.");
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                else if (!rvm.Visit.Patient.Person.IsDBNullValue("Suffix") &&
                    rvm.Visit.Patient.Person.Suffix.Length > 10)
                {
                    eRxOutbound.SendResponse = string.Format("Patient's suffix is too long.  The maximum length allowed for ePrescribing is 10 characters.");
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                else if (rvm.Visit.Patient.Person.Address1 != null &&
                    !string.IsNullOrEmpty(rvm.Visit.Patient.Person.Address1.Address1) &&
                    rvm.Visit.Patient.Person.Address1.Address1.Length > 35)
                {
                    eRxOutbound.SendResponse = string.Format("Patient line1 of the primary address is too long.  The maximum length allowed for ePrescribing is 35 characters.");
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                else if (rvm.Visit.Patient.Person.Address1 != null &&
                    !string.IsNullOrEmpty(rvm.Visit.Patient.Person.Address1.Address2) &&
                    rvm.Visit.Patient.Person.Address1.Address2.Length > 35)
                {
                    eRxOutbound.SendResponse = string.Format("Patient line2 of the primary address is too long.  The maximum length allowed for ePrescribing is 35 characters.");
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }
                else if (rvm.Visit.Patient.Person.Address1 != null &&
                    !string.IsNullOrEmpty(rvm.Visit.Patient.Person.Address1.City) &&
                    rvm.Visit.Patient.Person.Address1.City.Length > 35)
                {
                    eRxOutbound.SendResponse = string.Format("Patient city name of the primary address is too long.  The maximum length allowed for ePrescribing is 35 characters.");
                    eRxOutbound.CreateSendErrorMessage();
                    rvm.eRxStatusUid = SystemGuid.eRxFailedValidationStatusUid;
                    rvm.Status = RelVisitMedication.Statuss.ePrescribeSendingError;
                    rvm.StatusMessage = eRxOutbound.SendResponse;

                    return;
                }

                // Reached only when every check passed: the outbound becomes pending, with
                // Processed false and Successful null.
                eRxOutbound.Processed = false;
                eRxOutbound.SetProperty("Successful", null);
                rvm.Prescribed = true;

                // The order is recorded as electronically fulfilled with delivery method "E", a
                // local timestamp and ePrescribeTransmit status. The fax route instead uses "F"
                // and ePrescribeQueued.
                rvm.FulfillmentMethod = RelVisitMedication.FulfillmentMethods.Electronic;
                rvm.FormularyXML.DeliveryMethod = "E";
                rvm.FulfillmentDateTime = System.DateTime.Now;
                rvm.Status = RelVisitMedication.Statuss.ePrescribeTransmit;
            }
        }
    }
}

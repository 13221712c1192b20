/*
 * Serves two client requests about prescription refills. One reads the patient's refillable
 * medications, pharmacies and any open refill request into an XML response; the other creates or
 * updates that refill request message. Both start from GetPrescriptionRefillList, which loads the
 * patient's medications, keeps those with a drug name, a prescriber who has a UserPRM record and a
 * blank DCReasonComment(), and collapses entries that share a drug name. The read side finds the
 * open request with the same message criteria the submit side uses, then recovers the explanation,
 * pharmacy and selected medications from the fields the submit side writes. Each public method
 * writes through the base class output document, which is opened by InitialOutputDocument and
 * finished by CloseOutputDocument, and turns any exception into an error response.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Xml;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Util;

namespace FrameworkBO.Util.ChartAccess.ClientRequest
{
    /// <summary>
    /// Both public methods take the request XML with the patient uid at
    /// //ClientRequest/InputArguments/PersonUids/Uid and return the serialized response string;
    /// exceptions raised while building it are caught and returned as an error response instead.
    /// </summary>
    public class ProcessPrescription : ClientRequestBase
    {
        #region Constructor(s)
        public ProcessPrescription()
            : base()
        {

        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Builds a Response/Results document holding PersonUid and, when the patient has
        /// refillable prescriptions, a PharmacyList, an Explanation, an optional
        /// PrescribingProviderUid and a PrescriptionRefillList. ItemSelected flags mark the choices
        /// saved in the patient's open refill request.
        /// </summary>
        public string GetPrescriptionRefillData(IDBContext idbContext, XmlDocument xActionAndParams)
        {
            string results = string.Empty;
            try
            {        
                string personUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PersonUids/Uid");
                
                // Must run before any ResultsDocument write; the Response and Results elements
                // opened next stay open until both are closed together just before
                // CloseOutputDocument.
                InitialOutputDocument();

                ResultsDocument.WriteStartElement(ElementName_Response);
                ResultsDocument.WriteStartElement(ElementName_Response_Results);
                ResultsDocument.WriteElementString("PersonUid", personUid);
                                           
                using (ObjectContext OC = idbContext.GetObjectContext("GetPrescriptionRefillData", true))
                {
                    string sExplanation = string.Empty;
                    Guid PrescribingProviderUid = Guid.Empty;
                    // The helper resets both ref values first; sExplanation is replaced further
                    // down when an open refill request is found, and PrescribingProviderUid comes
                    // from the first qualifying medication.
                    List<PrescriptionRefill> listRefills = GetPrescriptionRefillList(personUid, ref sExplanation, ref PrescribingProviderUid, OC);
                    // With no refillable prescriptions nothing else is looked up, and the response
                    // carries only PersonUid.
                    if (listRefills != null && listRefills.Count > 0)
                    {
                        PatientPharmacyFactory PatientPharmacyF = new PatientPharmacyFactory(OC);
                        IEntityObjectList<PatientPharmacy> PatientPharmacies = PatientPharmacyF.Find("(PatientUid = {0})", new object[] { personUid });
                        // Only the patient's linked pharmacies are sorted by name; pharmacies
                        // added below from the survey message are appended after them in XML
                        // order.
                        PatientPharmacies.Sort("Pharmacy.Name", SortDirection.ASC);
                        List<Pharmacy> pharmacies = new List<Pharmacy>();
                        foreach (PatientPharmacy PP in PatientPharmacies)
                        {
                            pharmacies.Add(new Pharmacy(PP.Pharmacy.Name, PP.PharmacyUid));
                        }

                        //need to check incomplete msgs for previous request to determine if there are pharmacies not in patient pharmacies
                        MessageFactory MF = new MessageFactory(OC);
                        IEntityObjectList<Message> MsgList;
                        // Looks for uncompleted demographics survey messages for this patient,
                        // whose XML may name pharmacies not yet linked to the patient.
                        MsgList = MF.Find("(PersonUid = {0})and (MessageTypeUid = {1})and (MessageSubTypeUid = {2})and (DateCompleted = null)", new Object[] { personUid, SystemGuid.SurveyMessageType, SystemGuid.PatientDemographicsSubMessageType });
                        if (MsgList.Count > 0)
                        {
                            MessageSurveyFactory MSF = new MessageSurveyFactory(OC);
                            MessageSurvey MS = null;
                            Message Msg = null;
                            // Stops at the first message whose survey record has CompleteRequest
                            // == 0; messages without a survey record or with a completed request
                            // are passed over.
                            foreach (Message PMsg in MsgList)
                            {
                                MS = MSF.FindFirst("MessageUid = {0}", new Object[] { PMsg.MessageUid });
                                if (MS != null)
                                {
                                    if (MS.CompleteRequest == 0)
                                    {
                                        Msg = PMsg;
                                        break;
                                    }
                                    else
                                    {
                                        // Clearing MS here means it is non-null after the loop
                                        // only when the break was taken, so a completed survey on
                                        // the last message is never read below.
                                        MS = null;
                                    }
                                }
                            }
                            if (MS != null)
                            {
                                XmlDocument xDoc = new XmlDocument();
                                xDoc.LoadXml(MS.MessageXml);
                                // Every PharmacyUid element under Demographics/Pharmacy is read;
                                // malformed text makes new Guid throw, and the whole request then
                                // returns the error response.
                                XmlNodeList xNodeo = xDoc.SelectNodes("//Demographics//Pharmacy//PharmacyUid");
                                foreach (XmlNode node in xNodeo)
                                {
                                    if (node.InnerText != string.Empty)
                                    {
                                        Guid pharmUid = new Guid(node.InnerText);
                                        bool bFound = false;
                                        // The check runs against the growing list, so a uid
                                        // repeated in the XML or already linked to the patient is
                                        // added once only.
                                        foreach (Pharmacy pharm in pharmacies)
                                        {
                                            if (pharm.Uid == pharmUid)
                                            {
                                                bFound = true;
                                                break;
                                            }
                                        }
                                        if (!bFound)
                                        {
                                            ListPharmacyFactory LPF = new ListPharmacyFactory(OC);
                                            // Unknown pharmacy uids yield null and are skipped, so
                                            // only pharmacies found in the ListPharmacy table are
                                            // offered.
                                            ListPharmacy LP = LPF.FindObject(pharmUid);
                                            if (LP != null)
                                            {
                                                pharmacies.Add(new Pharmacy(LP.Name, LP.PharmacyUid));
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        //need to determine current pharmacy of choice and medication instructions selected
                        MF = new MessageFactory(OC);
                        // Finds uncompleted refill request messages last modified by the patient,
                        // which are the criteria SubmitRxRefillRequest uses when it saves a
                        // request.
                        MsgList = MF.Find("(PersonUid = {0})and (LastModifiedByUid = {1})and (MessageTypeUid = {2})and (MessageSubTypeUid = {3})and (DateCompleted = null)", new Object[] { personUid, personUid, SystemGuid.SurveyMessageType, SystemGuid.PatientRxRefillRequestSubMessageType });
                        if (MsgList.Count > 0)
                        {
                            MessageRxRefillFactory MRRF = new MessageRxRefillFactory(OC);
                            MessageRxRefill MRR = null;
                            Message Msg = null;
                            foreach (Message PMsg in MsgList)
                            {
                                MRR = MRRF.FindFirst("MessageUid = {0}", new Object[] { PMsg.MessageUid });
                                if (MRR != null)
                                {
                                    // Only a refill record whose AcceptRefillRequest is still a
                                    // database null is taken; records with a value are cleared so
                                    // MRR ends non-null only on a break, as in the survey loop.
                                    if (MRR.IsDBNullValue("AcceptRefillRequest"))
                                    {
                                        Msg = PMsg;
                                        break;
                                    }
                                    else
                                    {
                                        MRR = null;
                                    }
                                }
                            }
                            if (MRR != null)
                            {
                                // The saved Reason is "Rx Refill Request from
                                // <name>\n<explanation>", so the text after the first newline is
                                // the patient's explanation. For example, "Rx Refill Request from
                                // Pat\nout of pills" gives "out of pills". With no newline,
                                // IndexOf returns -1 and the whole Reason is used.
                                sExplanation = Msg.MessageTCMessage.Reason.Substring(Msg.MessageTCMessage.Reason.IndexOf("\n")+1);
                                foreach (Pharmacy ph in pharmacies)
                                {
                                    if (ph.Uid == MRR.PharmacyUid)
                                    {
                                        ph.ItemSelected = true;
                                    }
                                }
                                // Medication rows are keyed by the message uid through
                                // MessageRxRefillUid, as SubmitRxRefillRequest creates them.
                                MessageRxRefillMedicationFactory MRRMF = new MessageRxRefillMedicationFactory(OC);
                                IEntityObjectList<MessageRxRefillMedication> MRRMList = MRRMF.Find("MessageRxRefillUid = {0}", new Object[] { MRR.MessageUid });
                                foreach (MessageRxRefillMedication MRRM in MRRMList)
                                {
                                    foreach (PrescriptionRefill pr in listRefills)
                                    {
                                        // SubmitRxRefillRequest stores the instruction text in
                                        // MedicationRequested, so matching on either drug name or
                                        // instruction marks the refill; each saved row marks at
                                        // most one refill because of the break.
                                        if (MRRM.MedicationRequested == pr.DrugName || MRRM.MedicationRequested == pr.MedicationInstruction)
                                        {
                                            pr.ItemSelected = true;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        
                        if (pharmacies != null && pharmacies.Count > 0)
                        {
                            ResultsDocument.WriteStartElement("PharmacyList");
                            foreach (Pharmacy ph in pharmacies)
                            {
                                ResultsDocument.WriteStartElement("Item");
                                ResultsDocument.WriteElementString("Name", ph.Name);
                                ResultsDocument.WriteElementString("Uid", ph.Uid.ToString());
                                // bool.ToString writes "True" or "False".
                                ResultsDocument.WriteElementString("ItemSelected", ph.ItemSelected.ToString());
                                ResultsDocument.WriteEndElement();
                            }
                            ResultsDocument.WriteEndElement();
                        }

                        // Written even when empty so the client always gets the element; a saved
                        // explanation is trimmed of surrounding whitespace.
                        ResultsDocument.WriteElementString("Explanation", string.IsNullOrEmpty(sExplanation) ? string.Empty : sExplanation.Trim());

                        if (PrescribingProviderUid != Guid.Empty)
                        {
                            ResultsDocument.WriteElementString("PrescribingProviderUid", PrescribingProviderUid.ToString());
                        }
 
                        if (listRefills != null && listRefills.Count > 0)
                        {
                            ResultsDocument.WriteStartElement("PrescriptionRefillList");
                            foreach (PrescriptionRefill pr in listRefills)
                            {
                                ResultsDocument.WriteStartElement("Item");
                                ResultsDocument.WriteElementString("DrugName", pr.DrugName);
                                ResultsDocument.WriteElementString("RelPatientMedicationUid", pr.RelPatientMedicationUid.ToString());
                                ResultsDocument.WriteElementString("MedicationSIGUid", pr.MedicationSIGUid.ToString());
                                ResultsDocument.WriteElementString("StartDate", pr.StartDateStr);
                                ResultsDocument.WriteElementString("EndDate", pr.EndDateStr);
                                ResultsDocument.WriteElementString("Instructions", pr.MedicationInstruction);
                                ResultsDocument.WriteElementString("ItemSelected", pr.ItemSelected.ToString());
                                ResultsDocument.WriteEndElement();
                            }
                            ResultsDocument.WriteEndElement();
                        }
                   }

                    // Reached whether or not refills were found, so the document is always well
                    // formed before it is closed.
                    ResultsDocument.WriteEndElement(); //end ElementName_Response_Results
                    ResultsDocument.WriteEndElement(); //end ElementName_Response

                    results = CloseOutputDocument();
                }
            }
            catch (Exception ex)
            {
                // The writer is closed to end the partial document, but its text is discarded and
                // the error response built from the exception message is returned instead.
                CloseOutputDocument();
                results = BuildPatientPortalErrorResponse("ProcessPrescription.GetPrescriptionRefillData", new List<string>(new string[] {ex.Message}));
            }

            return results;
        }

        /// <summary>
        /// Saves the patient's refill request as an uncompleted survey message with an Rx refill
        /// record. It updates the open request if one exists, otherwise creates one. The saved
        /// medication rows are synchronized to exactly the medications selected in the request. The
        /// response holds only PersonUid.
        /// </summary>
        public string SubmitRxRefillRequest(IDBContext idbContext, XmlDocument xActionAndParams)
        {
            string results = string.Empty;
            try
            {
                string personUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PersonUids/Uid");
                string sPharmacy = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PharmacyUid");
                // The explanation becomes the second line of the message Reason, which
                // GetPrescriptionRefillData later splits back out.
                string sExplanation = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/Explanation");

                InitialOutputDocument();
                
                ResultsDocument.WriteStartElement(ElementName_Response);
                ResultsDocument.WriteStartElement(ElementName_Response_Results);
                ResultsDocument.WriteElementString("PersonUid", personUid);

                List<Guid> selectedRelPatientMedicatonUidList = new List<Guid>();
                // Each non-empty RelPatientMedication node adds one selected medication uid; a
                // malformed value throws here, before any database work, and yields the error
                // response.
                XmlNodeList list = xActionAndParams.SelectNodes("//ClientRequest/InputArguments/RelPatientMedication");
                foreach (XmlNode node in list)
                {
                    if (node.InnerText != string.Empty)
                    {
                        selectedRelPatientMedicatonUidList.Add(new Guid(node.InnerText));
                    }
                }

                using (ObjectContext OC = idbContext.GetObjectContext("SubmitRxRefillRequest", true))
                {
                    string sExplanation2 = string.Empty;
                    Guid PrescribingProviderUid = Guid.Empty;
                    // The refill list is rebuilt server side so only medications that are
                    // currently refillable can be requested; selected uids not in this list are
                    // ignored.
                    List<PrescriptionRefill> listRefills = GetPrescriptionRefillList(personUid, ref sExplanation2, ref PrescribingProviderUid, OC);
                    // With no refillable prescriptions, SaveChanges is never called and only
                    // PersonUid is returned.
                    if (listRefills != null && listRefills.Count > 0)
                    {
                        ProcessMessage PM = new ProcessMessage();
                        // The routing group chosen for this patient and message type becomes the
                        // recipient group of the message below.
                        Guid MessageRoutingGroupUid = PM.GetMessageRoutingGroupUid(new Guid(personUid), SystemGuid.SurveyMessageType, SystemGuid.PatientRxRefillRequestSubMessageType, OC);

                        // Indexing [0] throws when no person matches the uid, which turns into the
                        // error response.
                        Person person = new PersonFactory(OC).Find("PersonUid={0}", new object[] { personUid })[0];

                        MessageFactory MF = new MessageFactory(OC);
                        // An existing open request last modified by the patient is updated rather
                        // than a second one being created.
                        Message Msg = MF.FindFirst("(PersonUid = {0})and (LastModifiedByUid = {1})and (MessageTypeUid = {2})and (MessageSubTypeUid = {3})and (DateCompleted = null)", new Object[] { personUid, personUid, SystemGuid.SurveyMessageType, SystemGuid.PatientRxRefillRequestSubMessageType });
                        
                        if (Msg == null)
                        {
                            Msg = MF.CreateObject();
                            Msg.CreatedByUid = person.PersonUid;
                            Msg.PersonUid = person.PersonUid;
                            Msg.MessageTypeUid = SystemGuid.SurveyMessageType;
                            Msg.MessageSubTypeUid = SystemGuid.PatientRxRefillRequestSubMessageType;
                            MessageTCFactory MTCF = new MessageTCFactory(OC);
                            // The text record is created under the new message's uid, so that
                            // MessageTCMessage can take the Reason below.
                            MTCF.CreateObject(Msg.MessageUid);
                            Msg.MessageUrgencyUid = SystemGuid.MessageUrgency_Routine;
                            Msg.AutoComplete = false;
                        }
                        // Rewritten on every submit; for a person named Pat and an explanation of
                        // " out of pills ", the Reason becomes "Rx Refill Request from Pat\nout of
                        // pills".
                        Msg.MessageTCMessage.Reason = "Rx Refill Request from " + person.Name + "\n" + sExplanation.Trim();
                        Msg.LastModifiedByUid = person.PersonUid;
                        // Fills in the creator on an existing message that lacks one; new messages
                        // already have it set above.
                        if (Msg.CreatedByUid == Guid.Empty)
                        {
                            Msg.CreatedByUid = person.PersonUid;
                        }
                        MessageUserFactory MUF = new MessageUserFactory(OC);
                        // One recipient row per message and routing group; an existing row is
                        // reused so repeated submits do not add recipients.
                        MessageUser MU = MUF.FindFirst("MessageUid = {0} and UserGroupUid = {1}", new object[] { Msg.MessageUid, MessageRoutingGroupUid });
                        if (MU == null)
                        {
                            MU = MUF.CreateObject();
                            // Only the group is set as recipient; UserUid stays empty.
                            MU.UserUid = Guid.Empty;
                            MU.MessageUid = Msg.MessageUid;
                            MU.UserGroupUid = MessageRoutingGroupUid;
                            MU.LastModifiedByUid = person.PersonUid;
                        }
                        MessageRxRefillFactory MRRF = new MessageRxRefillFactory(OC);
                        MessageRxRefill MRR = MRRF.FindFirst("MessageUid = {0}", new Object[] { Msg.MessageUid });
                        // The refill record shares the message's uid and is created only on the
                        // first submit for this message.
                        if (MRR == null)
                        {
                            MRR = MRRF.CreateObject(Msg.MessageUid);
                        }
                        MRR.MessageUid = Msg.MessageUid;
                        MRR.Body = Msg.MessageTCMessage.Reason;
                        // The provider is the prescriber of the first qualifying medication, not
                        // necessarily the prescriber of every selected one.
                        MRR.ProviderUid = PrescribingProviderUid;
                        // An empty or malformed PharmacyUid throws here, before SaveChanges, and
                        // produces the error response.
                        MRR.PharmacyUid = new Guid(sPharmacy);
                        MRR.LastModifiedByUid = person.PersonUid;

                        MessageRxRefillMedicationFactory MRRMF = new MessageRxRefillMedicationFactory(OC);
                        // Starts as a copy of every saved medication row; rows still selected are
                        // taken out below, and whatever remains is deleted.
                        List<MessageRxRefillMedication> MRRMList2 = new List<MessageRxRefillMedication>();
                        IEntityObjectList<MessageRxRefillMedication> MRRMList = MRRMF.Find("MessageRxRefillUid = {0}", new Object[] { Msg.MessageUid });
                        foreach (MessageRxRefillMedication MRRM in MRRMList)
                        {
                            MRRMList2.Add(MRRM);
                        }
                            
                        // Each selected uid is matched to its refill and then to a saved row by
                        // instruction text. For example, with saved rows for instructions X and Y
                        // and selections X and Z, X is kept, Z is created and Y is deleted.
                        foreach (Guid g in selectedRelPatientMedicatonUidList)
                        {
                            foreach (PrescriptionRefill pr in listRefills)
                            {
                                if (pr.RelPatientMedicationUid == g)
                                {
                                    MessageRxRefillMedication MRRM = MRRMF.FindFirst("MessageRxRefillUid = {0} and MedicationRequested = {1}", new object[] { Msg.MessageUid, pr.MedicationInstruction });
                                    if (MRRM == null)
                                    {
                                        MRRM = MRRMF.CreateObject();
                                        MRRM.MessageRxRefillUid = Msg.MessageUid;
                                        MRRM.MedicationRequested = pr.MedicationInstruction;
                                        MRRM.RelPatientMedicationUid = pr.RelPatientMedicationUid;
                                    }
                                    else
                                    {
                                        // A kept row is re-pointed to the current medication uid
                                        // and removed from the delete list.
                                        MRRM.RelPatientMedicationUid = pr.RelPatientMedicationUid;
                                        MRRMList2.Remove(MRRM);
                                    }
                                    MRRM.LastModifiedByUid = person.PersonUid;
                                }
                            }
                        }
                        foreach (MessageRxRefillMedication MRRM in MRRMList2)
                        {
                            // Deletes the rows for medications that are no longer selected.
                            MRRM.Delete();
                        }

                        // All message, recipient, refill and medication changes are committed in
                        // this single SaveChanges call.
                        OC.SaveChanges(true, 30);
                    }
                }

                ResultsDocument.WriteEndElement(); //end ElementName_Response_Results
                ResultsDocument.WriteEndElement(); //end ElementName_Response

                results = CloseOutputDocument();
            }
            catch (Exception ex)
            {
                CloseOutputDocument();
                results = BuildPatientPortalErrorResponse("ProcessPrescription.SubmitRxRefillRequest", new List<string>(new string[] { ex.Message }));
            }

            return results;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Holds a pharmacy name and uid for the PharmacyList output; ItemSelected is the only
        /// mutable part and marks the pharmacy saved in the open refill request.
        /// </summary>
        protected class Pharmacy
        {
            private string name = string.Empty;
            private Guid uid;
            private bool itemselected = false;
            public string Name { get { return name; } }
            public Guid Uid { get { return uid; } }
            public bool ItemSelected 
            { 
                get 
                { 
                    return itemselected; 
                }
                set
                {
                    itemselected = value;
                }
            }

            public Pharmacy(string PharmacyName, Guid PharmacyUid)
            {
                this.name = PharmacyName;
                this.uid = PharmacyUid;
            }
        }

        /// <summary>
        /// One refillable medication as listed to the client; the nullable dates are kept both for
        /// display and for the end-date comparison used when collapsing duplicates.
        /// </summary>
        protected class PrescriptionRefill
        {
            private string medicationinstruction = string.Empty;
            private string drugname = string.Empty;
            private Guid relPatientMedicationUid = Guid.Empty;
            private Guid medicationSIGUid = Guid.Empty;
            private DateTime? startdate = null;
            private DateTime? enddate = null;
            private DateTime? end_date_sort = null;
            private DateTime? start_date_sort = null;
            private bool itemselected = false;
            public string MedicationInstruction { get { return medicationinstruction; } }
            public string DrugName { get { return drugname; } }
            public Guid RelPatientMedicationUid { get { return relPatientMedicationUid; } }
            public Guid MedicationSIGUid { get { return medicationSIGUid; } }
            public DateTime StartDate { get { if (!startdate.HasValue) return DateTime.MinValue; else return startdate.Value; } }
            /// <summary>
            /// A null or DateTime.MinValue start date both print as an empty string; other dates
            /// use the current culture's short date format.
            /// </summary>
            public string StartDateStr
            {
                get
                {
                    if (!startdate.HasValue)
                    {
                        return "";
                    }
                    else if (startdate == DateTime.MinValue)
                    {
                        return "";
                    }
                    else
                    {
                        return startdate.Value.ToShortDateString();
                    }
                }
            }
            public DateTime EndDate { get { if (!enddate.HasValue) return DateTime.MinValue; else return enddate.Value; } }
            public string EndDateStr
            {
                get
                {
                    if (!enddate.HasValue)
                    {
                        return "";
                    }
                    else if (enddate == DateTime.MinValue)
                    {
                        return "";
                    }
                    else
                    {
                        return enddate.Value.ToShortDateString();
                    }
                }
            }
            /// <summary>
            /// A null or MinValue end date sorts as DateTime.MaxValue, so an open-ended course
            /// counts as ending last and wins over dated courses when duplicates are collapsed.
            /// </summary>
            public DateTime EndDateSort { get { if (!end_date_sort.HasValue) return DateTime.MaxValue; else if (end_date_sort == DateTime.MinValue) { return DateTime.MaxValue; } else return end_date_sort.Value; } }
            public DateTime StartDateSort { get { if (!start_date_sort.HasValue) return DateTime.MinValue; else return start_date_sort.Value; } }
            public bool ItemSelected
            {
                get
                {
                    return itemselected;
                }
                set
                {
                    itemselected = value;
                }
            }

            /// <summary>
            /// The start and end dates are stored twice, once for the display properties and once
            /// for the sort properties, which apply different defaults.
            /// </summary>
            public PrescriptionRefill(string DrugName, Guid RelPatientMedicationUid, Guid MedicationSIGUid, DateTime? StartDate, DateTime? EndDate, string MedicationInstruction)
            {
                this.drugname = DrugName;
                this.relPatientMedicationUid = RelPatientMedicationUid;
                this.medicationSIGUid = MedicationSIGUid;
                this.startdate = StartDate;
                this.enddate = EndDate;
                this.medicationinstruction = MedicationInstruction;
                this.end_date_sort = EndDate;
                this.start_date_sort = StartDate;
            }
        }

        /// <summary>
        /// Returns the refillable medications sorted by drug name and sets the explanation to empty
        /// and the provider to the first qualifying prescriber. Entries sharing a drug name are
        /// reduced to the one with the latest end date; an empty list is returned when the patient
        /// has no medications.
        /// </summary>
        private List<PrescriptionRefill> GetPrescriptionRefillList(string sPersonUid, ref string sRefillExplanation, ref Guid PrescribingProviderUid, ObjectContext oc)
        {
            List<PrescriptionRefill> PrescriptionList = new List<PrescriptionRefill>();
            List<PrescriptionRefill> RemoveList = new List<PrescriptionRefill>();
            sRefillExplanation = string.Empty;
            PrescribingProviderUid = Guid.Empty;

            RelPatientMedicationFactory RelPatientMedF = new RelPatientMedicationFactory(oc);
            // Medications are fetched with the LoadPatientMedication query, passing the patient
            // uid as @p_PatientUid.
            IEntityObjectList<RelPatientMedication> RelPatientMedications = RelPatientMedF.FetchEntityList("LoadPatientMedication", new object[] { "@p_PatientUid", sPersonUid });
            if (RelPatientMedications != null && RelPatientMedications.Count > 0)
            {
                UserPRMFactory UserF = new UserPRMFactory(oc);
                IEntityObjectList<UserPRM> UserPRMs = null;

                foreach (RelPatientMedication RPM in RelPatientMedications)
                {
                    // A medication needs a SIG with a non-empty prescribing provider uid;
                    // otherwise it is skipped.
                    if (RPM.MedicationSIGUid != Guid.Empty 
                        && RPM.MedicationSIG != null
                        && RPM.MedicationSIG.ProviderUid != Guid.Empty)
                    {
                        // The prescriber must have at least one UserPRM row with that PersonUid,
                        // or the medication is skipped.
                        UserPRMs = UserF.Find("PersonUid={0}", new object[] { RPM.MedicationSIG.ProviderUid});
                        if (UserPRMs != null && UserPRMs.Count > 0)
                        {
                            // A drug name is required, and DCReasonComment() must be blank after
                            // trimming.
                            if (!string.IsNullOrEmpty(RPM.MedicationSIG.DrugName) && RPM.DCReasonComment().Trim().Length <= 0)
                            {
                                // Only the first qualifying medication, in the order the query
                                // returns them, sets the prescribing provider.
                                if (PrescribingProviderUid == Guid.Empty)
                                {
                                    PrescribingProviderUid = RPM.MedicationSIG.ProviderUid;
                                }
                                // The instruction is built with maxLength 0, so it is never
                                // truncated, and with reducedDetail true, so it leaves out route,
                                // duration, diagnoses and comments.
                                PrescriptionList.Add(new PrescriptionRefill(RPM.MedicationSIG.DrugName, RPM.RelPatientMedicationUid, RPM.MedicationSIGUid, RPM.MedicationSIG.OverallStartDate, RPM.MedicationSIG.OverallStopDate, GetMedicationInstruction(RPM.MedicationSIG, 0, true)));
                            }
                        }
                    }
                }
                
                // For each pair with the same drug name, the entry whose EndDateSort is not later
                // is marked for removal, unless its partner is already marked. For example, A
                // ending on some date and B open-ended (MaxValue): A is marked, and B survives
                // because its only partner is already marked. Two equal end dates keep the later
                // one in list order.
                foreach (PrescriptionRefill p1 in PrescriptionList)
                {
                    foreach (PrescriptionRefill p2 in PrescriptionList)
                    {
                        if (p2 != p1 && p2.DrugName == p1.DrugName && !RemoveList.Contains(p2))
                        {
                            if (p1.EndDateSort <= p2.EndDateSort)
                            {
                                RemoveList.Add(p1);
                            }
                        }
                    }
                }
                foreach (PrescriptionRefill p1 in RemoveList)
                {
                    // Removal happens after the loops so PrescriptionList is not changed while it
                    // is being iterated.
                    PrescriptionList.Remove(p1);
                }
                if (PrescriptionList.Count > 0)
                {
                    // The sort is by drug name only, so the client sees medications
                    // alphabetically.
                    PrescriptionList = PrescriptionList.OrderBy(o => o.DrugName).ToList();
                }
            }
            return PrescriptionList;
        }

        /// <summary>
        /// Uses no notes and a non-default SIG, so the date bracket is added and no notes line
        /// follows.
        /// </summary>
        protected string GetMedicationInstruction(MedicationSIG medicationSIG, int maxLength, bool reducedDetail)
        {
            return GetMedicationInstruction(medicationSIG, string.Empty, false, maxLength, reducedDetail);
        }

        /// <summary>
        /// Builds the instruction text for a SIG. With no detail rows it uses FullTextSIG (empty if
        /// that is a database null). Otherwise it joins one line per detail in DisplayOrder, then
        /// appends an optional total quantity, a date bracket, the unit of measure and an
        /// administered marker. A maxLength of 2 or more caps the length.
        /// </summary>
        protected string GetMedicationInstruction(MedicationSIG medicationSIG, string notes, bool defaultSig, int maxLength, bool reducedDetail)
        {
            StringBuilder sb = new StringBuilder();
            string gStart = string.Empty;
            string gEnd = string.Empty;

            IEntityObjectList<SIGDetail> list = medicationSIG.SIGDetailMedicationSIG.GetSortedList("DisplayOrder", SortDirection.ASC);
            if (list.Count == 0)
            {
                if (!medicationSIG.IsDBNullValue("FullTextSIG"))
                {
                    sb.Append(medicationSIG.FullTextSIG);
                }
            }
            else
            {
                bool includeQuantity = true;
                int totalQuantity = 0;
                if (list.Count > 1)
                {
                    // With several details, per-line quantities are dropped only when every
                    // quantity parses as an integer and a total can be shown instead; one detail
                    // always shows its own quantity.
                    includeQuantity = !GetTotalQuantity(list, out totalQuantity);
                }
                foreach (SIGDetail sigDetail in list)
                {
                    string line = GetOneLineInstruction(notes, sigDetail, defaultSig, includeQuantity, reducedDetail);
                    // The bracket uses the first detail start date found and the stop date of the
                    // last detail; a last detail without a stop date clears any earlier one.
                    if (string.IsNullOrEmpty(gStart) && !sigDetail.IsDBNullValue("ItemStartDate"))
                    {
                        gStart = sigDetail.ItemStartDate.ToShortDateString();
                    }
                    if (!sigDetail.IsDBNullValue("ItemStopDate"))
                    {
                        gEnd = sigDetail.ItemStopDate.ToShortDateString();
                    }
                    else
                    {
                        gEnd = string.Empty;
                    }

                    if (sb.Length > 0)
                    {
                        // Lines are separated by "\n\r", a line feed followed by a carriage
                        // return.
                        sb.Append("\n\r");
                    }
                    sb.Append(line);
                }
                if (list.Count > 1 && !includeQuantity)
                {
                    // For example, detail quantities "30" and "60" drop both Qty parts and append
                    // "Total Quantity: 90" on its own line.
                    sb.Append("\n\rTotal Quantity: " + totalQuantity.ToString());
                }
                // The bracket reads " [start - end]", with "?" for a missing side; with
                // reducedDetail it shows only " [start]".
                if (!defaultSig)
                {
                    if (!string.IsNullOrEmpty(gStart) || !string.IsNullOrEmpty(gEnd))
                    {
                        sb.Append(" [");
                        if (string.IsNullOrEmpty(gStart))
                        {
                            sb.Append("?");
                        }
                        else
                        {
                            sb.Append(gStart);
                        }
                        if (!reducedDetail)
                        {
                            sb.Append(" - ");
                            if (string.IsNullOrEmpty(gEnd))
                            {
                                sb.Append("?");
                            }
                            else
                            {
                                sb.Append(gEnd);
                            }
                        }
                        sb.Append("]");
                    }
                }

                // The unit of measure and the Administered marker are added only when detail rows
                // exist, never to the FullTextSIG fallback.
                if (medicationSIG.SIGQuantityUnitOfMeasureUid != Guid.Empty)
                {
                    sb.Append("; UOM: " + medicationSIG.SIGQuantityUnitOfMeasure.PrescriptionText);
                }
                if (medicationSIG.IsAdministered)
                {
                    sb.Append("; Administered");
                }
            }

            // For example, maxLength 10 and a 12-character text return the first 7 characters plus
            // "...", which is 10 in total; maxLength 0 returns the full text.
            if (maxLength >= 2 && sb.Length >= maxLength)
            {
                return sb.ToString().Substring(0, maxLength - 3) + "...";
            }
            else
            {
                return sb.ToString();
            }
        }

        /// <summary>
        /// Sums the integer quantities of all details, skipping database-null quantities. It
        /// returns false at the first value that does not parse, such as "1 box", leaving only a
        /// partial sum that the caller then ignores.
        /// </summary>
        protected bool GetTotalQuantity(IEntityObjectList<SIGDetail> list, out int quantity)
        {
            bool exactTotal = true;
            quantity = 0;
            foreach (SIGDetail sigDetail in list)
            {
                if (!sigDetail.IsDBNullValue("Quantity"))
                {
                    int tempTotal = 0;
                    if (int.TryParse(sigDetail.Quantity, out tempTotal))
                    {
                        quantity += tempTotal;
                    }
                    else
                    {
                        exactTotal = false;
                        break;
                    }
                }
            }
            return exactTotal;
        }

        /// <summary>
        /// Passes showUOM false, so the per-line unit is left out; GetMedicationInstruction appends
        /// the unit once for the whole SIG.
        /// </summary>
        protected string GetOneLineInstruction(string vmNotes, SIGDetail sigDetail, bool defaultSig, bool includeQuantity, bool reducedDetail)
        {
            return GetOneLineInstruction(vmNotes, sigDetail, defaultSig, includeQuantity, reducedDetail, false);
        }

        /// <summary>
        /// Builds one line as the SIG name followed by "; "-separated parts. For example, with
        /// reducedDetail: "Name; 1 tablet; twice daily; Refills: 2; Qty: 30". Any non-empty notes
        /// go on their own line when defaultSig is false.
        /// </summary>
        protected string GetOneLineInstruction(string vmNotes, SIGDetail sigDetail, bool defaultSig, bool includeQuantity, bool reducedDetail, bool showUOM)
        {
            string s = string.Empty;
            StringBuilder sb = new StringBuilder();

            sb.Append(sigDetail.MedicationSIG.Name);

            // A non-empty Direction replaces the dosage, route, frequency and PRN parts entirely.
            if (!string.IsNullOrEmpty(sigDetail.Direction))
            {
                sb.Append("; " + sigDetail.Direction);
            }
            else
            {
                // With both dosage parts empty this is a single space, which trims to empty and is
                // skipped.
                s = sigDetail.DosageQuantity + " " + sigDetail.DosageUnit;
                if (s.Trim() != string.Empty)
                {
                    sb.Append("; " + s);
                }

                if (!reducedDetail && !string.IsNullOrEmpty(sigDetail.MedicationSIG.Route))
                {
                    sb.Append("; " + sigDetail.MedicationSIG.Route);
                }
                if (!string.IsNullOrEmpty(sigDetail.Frequency))
                {
                    sb.Append("; " + sigDetail.Frequency);
                }
                if (sigDetail.MedicationSIG.IsPRN)
                {
                    sb.Append("; PRN");
                    if (sigDetail.MedicationSIG.MedicationPRNReasonUid != Guid.Empty && !string.IsNullOrEmpty(sigDetail.MedicationSIG.MedicationPRNReason.Name))
                    {
                        sb.Append(" " + sigDetail.MedicationSIG.MedicationPRNReason.Name);
                    }
                }
            }

            // A duration of 1 prints "1 day", larger values print "N days", and zero or negative
            // values print nothing.
            if (!reducedDetail && !sigDetail.IsDBNullValue("Duration"))
            {
                if (sigDetail.Duration == 1)
                {
                    sb.Append("; " + sigDetail.Duration + " day");
                }
                else if (sigDetail.Duration > 0)
                {
                    sb.Append("; " + sigDetail.Duration + " days");
                }
            }

            // Refills appear only when RefillQuantity is set and positive.
            if (!sigDetail.MedicationSIG.IsDBNullValue("RefillQuantity") && sigDetail.MedicationSIG.RefillQuantity > 0)
            {
                sb.Append("; Refills: " + sigDetail.MedicationSIG.RefillQuantity);
            }

            if (includeQuantity)
            {
                // Both a database-null and an empty quantity are skipped.
                if (!sigDetail.IsDBNullValue("Quantity") && !string.IsNullOrEmpty(sigDetail.Quantity))
                {
                    sb.Append("; Qty: " + sigDetail.Quantity);
                }
            }

            // Reduced detail leaves out the associated diagnoses and the SIG comment.
            if (!reducedDetail)
            {
                if (!defaultSig)
                {
                    MedicationSIG medicationSIG = sigDetail.MedicationSIG;
                    if (medicationSIG.RelMedicationDiagnosisMedicationSIG != null && medicationSIG.RelMedicationDiagnosisMedicationSIG.Count > 0)
                    {
                        using (ObjectContextUnloadType UnloadType = new ObjectContextUnloadType(sigDetail.Context, new Type[] { typeof(ListDiagnosis) }))
                        {
                            // Diagnoses follow a comma rather than a semicolon and are joined with
                            // " and ", for example ", associated to A and B".
                            sb.Append(", associated to ");
                            for (int i = 0; i < medicationSIG.RelMedicationDiagnosisMedicationSIG.Count; ++i)
                            {
                                if (i > 0)
                                {
                                    sb.Append(" and ");
                                }
                                sb.Append(medicationSIG.RelMedicationDiagnosisMedicationSIG[i].Diagnosis.FullDescription.Trim());
                            }
                        }
                    }
                }

                if (sigDetail.SIGComment != null && sigDetail.SIGComment.Length > 0)
                {
                    sb.Append("; " + sigDetail.SIGComment);
                }
            }

            // Only the overload with showUOM true adds the unit here.
            if (showUOM && sigDetail.MedicationSIG.SIGQuantityUnitOfMeasureUid != Guid.Empty)
            {
                sb.Append("; UOM: " + sigDetail.MedicationSIG.SIGQuantityUnitOfMeasure.PrescriptionText);
            }

            if (!defaultSig && !string.IsNullOrEmpty(vmNotes))
            {
                // Notes are appended after "\r\n", unlike the "\n\r" separator
                // GetMedicationInstruction puts between detail lines.
                sb.Append("\r\n" + vmNotes);
            }
            return sb.ToString();
        }
        #endregion
    }
}

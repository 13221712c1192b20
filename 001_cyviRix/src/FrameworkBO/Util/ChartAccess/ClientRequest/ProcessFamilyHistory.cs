/*
 * Answers two client requests about a patient's family history. The read request builds an XML
 * response that merges stored PatientFamilyHistory and PatientFamilyHistoryDisease records with
 * changes the patient has submitted but which are still pending in the survey XML of an incomplete
 * Message. The save request applies one ADD, UPDATE or DELETE to that pending XML and never
 * touches the stored records. Both requests first call getPendingPatientFamilyHistoryUpdates,
 * which splits the survey XML into delete uids, add items and update items. The save path then
 * edits those lists, fills names from ListHxRelationship and ListDisease, serializes the lists
 * again, and writes them back through updateDatabaseObjects before saving the context. Output goes
 * through the inherited ResultsDocument writer, which is opened with InitialOutputDocument and
 * finished with CloseOutputDocument.
 */
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Core.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace FrameworkBO.Util.ChartAccess.ClientRequest
{
    /// <summary>
    /// Holds the fixed uids that both requests share. The helper classes at the end carry pending
    /// items as plain strings, so they can pass through the survey XML and back without being
    /// parsed.
    /// </summary>
    public class ProcessFamilyHistory : ClientRequestBase
    {
        #region Private Variables

        // Relationship Degree
        protected Guid RelationshipDegree_1st = new Guid("C3C8473D-CA28-443E-9F75-8DE65C0B6FA4");
        /// <summary>
        /// GetDegreeRelatedDisplayOrder compares these three degree uids against
        /// ListHxRelationship.DegreeRelatedUid and turns them into the display orders 1, 2 and 3.
        /// </summary>
        protected Guid RelationshipDegree_2nd = new Guid("E46E0BD8-81B9-4BA4-9799-DCE14CC61FE8");
        protected Guid RelationshipDegree_3rd = new Guid("E1D7C61E-8CF3-4ECD-888F-8EDA839AFA24");

        // Pending Items
        protected Guid MessageTypeUid_PatientInput = new Guid("5E9280E5-3388-49E8-A5AE-4DFFBB0A9B89");
        /// <summary>
        /// getPendingPatientFamilyHistoryUpdates uses the type and subtype together to find the
        /// open family history message. updateDatabaseObjects stamps both, along with the routine
        /// urgency, on a message it has to create.
        /// </summary>
        protected Guid MessageSubTypeUid_PatientFamilyHistory = new Guid("2A00A8FB-4A0E-49C0-9DFA-C94A9AE6F165");
        protected Guid MessageUrgency_Routine = new Guid("C2A64D38-3BE1-4F8A-8947-EF9E9AD861A4");

        #endregion

        #region Constructors

        public ProcessFamilyHistory()
        {
        }

        #endregion

        /// <summary>
        /// Writes four sections in a fixed order: PatientFamilyHistory items,
        /// PatientFamilyHistoryDisease items, the ListDisease picklist and the ListHxRelationship
        /// picklist. PersonUids/Uid picks the patient, and PatientFamilyHistoryUids/Uid, if given,
        /// narrows both item sections to one record. When that uid equals Guid.Empty's string form,
        /// loading of pending data and all item output are skipped, but the two picklists are still
        /// written. The method returns the closed document text. If anything throws, it returns an
        /// error response built from the exception message instead.
        /// </summary>
        public string GetPatientFamilyHistoryData(IDBContext idbContext, XmlDocument xActionAndParams)
        {
            string sMessage = String.Empty;

            try
            {
                // Get Params
                string sPersonUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PersonUids/Uid");

                // Uid Family History - optional
                string sPersonFamilyHistoryUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PatientFamilyHistoryUids/Uid");

                // Each Retrieve flag chooses between two forms of its picklist. Set, the list is
                // filtered to active rows, and diseases are also limited to family diseases and
                // marked Selected. Not set, every row is written and pending values missing from
                // the table are appended.
                bool bRetrieveHxRelationship = GetNodeValueBool(xActionAndParams, "//ClientRequest/InputArguments/ListHxRelationship/Retrieve");
                bool bRetrieveDisease = GetNodeValueBool(xActionAndParams, "//ClientRequest/InputArguments/ListDisease/Retrieve");

                // Initialize missing disease list
                List<Guid> lMissingDiseaseUids = new List<Guid>();

                // Initialize the Output Document
                InitialOutputDocument();

                // Write Results
                ResultsDocument.WriteStartElement(ElementName_Response);
                // The Response and Results elements stay open for the whole method and are closed
                // just before CloseOutputDocument. Every section written in between must balance
                // its own start and end calls, or the closing calls would end the wrong elements.
                ResultsDocument.WriteStartElement(ElementName_Response_Results);
                ResultsDocument.WriteElementString("PersonUid", sPersonUid);

                // Every fetch in this request runs through this one context. CloseOutputDocument
                // is called inside the using block, so the context is disposed only after the text
                // is built.
                using (ObjectContext oc = idbContext.GetObjectContext("GetFamilyHistoryData", true))
                {
                    #region Family History and Diseases

                    // Retrieve all active Family History and Diseases
                    List<String> lstPendingDeletePatientSocialHistoryUids = new List<String>();
                    // These lists stay empty when the pending load is skipped. Every later merge
                    // step then treats each stored record as neither deleted nor updated, and no
                    // pending add or update rows are written.
                    List<PatientFamilyHistoryItem> lstPendingAddPatientFamilyHistoryItems = new List<PatientFamilyHistoryItem>();
                    List<PatientFamilyHistoryItem> lstPendingUpdatePatientFamilyHistoryItems = new List<PatientFamilyHistoryItem>();

                    // Get pending data - skipped only when an empty uid is passed
                    if ((string.IsNullOrEmpty(sPersonFamilyHistoryUid) == true) || (sPersonFamilyHistoryUid != Guid.Empty.ToString()))
                    {
                        // Get pending data
                        MessageFactory messageFactory = null;
                        IEntityObjectList<Message> messageList = null;
                        MessageSurveyFactory messageSurveyFactory = null;
                        MessageSurvey messageSurvey = null;
                        // Fills the three pending lists from the survey XML of the first
                        // incomplete family history message for this person. The message and
                        // survey returned through the ref arguments are needed only by the save
                        // path and are dropped here. If there is no such message or survey, the
                        // lists stay empty.
                        getPendingPatientFamilyHistoryUpdates(sPersonUid, ref messageFactory, ref messageList, ref messageSurveyFactory, ref messageSurvey, ref lstPendingDeletePatientSocialHistoryUids, ref lstPendingAddPatientFamilyHistoryItems, ref lstPendingUpdatePatientFamilyHistoryItems, oc);
                    }

                    // Retrieve all active Family History and Diseases
                    PatientFamilyHistoryFactory myPatientFamilyHistoryFactory = new PatientFamilyHistoryFactory(oc);
                    // Stored records for this patient come from the named LoadPatientFamilyHistory
                    // fetch, with the person uid as its parameter. The disease section later
                    // reuses this same list to decide which disease rows belong to the patient.
                    IEntityObjectList<PatientFamilyHistory> lstMyFamilyHistory = myPatientFamilyHistoryFactory.FetchEntityList("LoadPatientFamilyHistory", "@PatientUid", sPersonUid);

                    // Sorts by RecordDateTime, newest first, so stored items are written in that
                    // order. Records outside their active window stay in the list.
                    lstMyFamilyHistory.Sort("RecordDateTime", SortDirection.Descending);

                    // Family History
                    if ((lstMyFamilyHistory != null && lstMyFamilyHistory.Count > 0) || lstPendingAddPatientFamilyHistoryItems.Count > 0)
                    {
                        // The PatientFamilyHistory element is opened only when there is a stored
                        // record or a pending add. With neither, the response has no such element
                        // at all, even if pending updates exist.
                        ResultsDocument.WriteStartElement("PatientFamilyHistory");

                        #region Loop Through and Write Results for Database Items

                        // Skipped when an empty uid is passed
                        if (string.IsNullOrEmpty(sPersonFamilyHistoryUid) == true || (sPersonFamilyHistoryUid != Guid.Empty.ToString()))
                        {
                            // Writes each stored record that passes the activity window, the uid
                            // filter and the pending delete check. Its stored values are replaced
                            // by a pending update when one exists.
                            foreach (PatientFamilyHistory itemMyFamilyHistory in lstMyFamilyHistory)
                            {
                                // A record is current when its ActiveDate is at or before now and
                                // its InactiveDate is null or at or after now. For example, a
                                // record activated yesterday with no InactiveDate is written. One
                                // activated tomorrow, or one that became inactive yesterday, is
                                // skipped.
                                if (NeoDate.Compare(itemMyFamilyHistory.ActiveDate, (NeoDate)DateTime.Now) <= 0)
                                {
                                    if (itemMyFamilyHistory.InactiveDate == NeoDate.Null || NeoDate.Compare(itemMyFamilyHistory.InactiveDate, (NeoDate)DateTime.Now) >= 0)
                                    {
                                        // If we are only interested in retrieving a specific family history item check if this is it
                                        if (string.IsNullOrEmpty(sPersonFamilyHistoryUid) == false)
                                        {
                                            // The match ignores case, so a filter uid sent in
                                            // upper case still matches the lower-case text that
                                            // Guid.ToString produces.
                                            if (string.Compare(itemMyFamilyHistory.PatientFamilyHistoryUid.ToString(), sPersonFamilyHistoryUid, true) != 0)
                                            {
                                                continue;
                                            }
                                        }

                                        // Check if this is a removed item
                                        if (lstPendingDeletePatientSocialHistoryUids.Contains(itemMyFamilyHistory.PatientFamilyHistoryUid.ToString()) == false)
                                        {
                                            // Check if this is a modified item
                                            PatientFamilyHistoryItem updatedPatientFamilyHistoryItem = null;
                                            // A record whose uid is in the pending delete list has
                                            // already been dropped before this point. Here, the
                                            // first pending update with the same uid is picked,
                                            // compared without regard to case. The break means any
                                            // later duplicates with that uid are ignored.
                                            if (lstPendingUpdatePatientFamilyHistoryItems.Count > 0)
                                            {
                                                foreach (PatientFamilyHistoryItem pendingUpdatePatientFamilyHistoryItem in lstPendingUpdatePatientFamilyHistoryItems)
                                                {
                                                    if (string.Compare(pendingUpdatePatientFamilyHistoryItem.sPatientFamilyHistoryUid, itemMyFamilyHistory.PatientFamilyHistoryUid.ToString(), true) == 0)
                                                    {
                                                        // Get the updated item
                                                        updatedPatientFamilyHistoryItem = pendingUpdatePatientFamilyHistoryItem;
                                                        break;
                                                    }
                                                }
                                            }

                                            // Write Data
                                            if (updatedPatientFamilyHistoryItem == null)
                                            {
                                                // Stored values are written as they are.
                                                // RecordDateTime uses month/day/year with a 12-hour
                                                // clock and an AM/PM marker, while RecordDate,
                                                // ActiveDate and InactiveDate use only
                                                // month/day/year.
                                                ResultsDocument.WriteStartElement("Item");
                                                ResultsDocument.WriteElementString("PatientFamilyHistoryUid", itemMyFamilyHistory.PatientFamilyHistoryUid.ToString());
                                                ResultsDocument.WriteElementString("HxRelationshipUid", itemMyFamilyHistory.HxRelationshipUid.ToString());
                                                ResultsDocument.WriteElementString("PatientUid", itemMyFamilyHistory.PatientUid.ToString());
                                                ResultsDocument.WriteElementString("Name", itemMyFamilyHistory.Name);
                                                ResultsDocument.WriteElementString("Notes", itemMyFamilyHistory.Notes);
                                                ResultsDocument.WriteElementString("RecordDateTime", itemMyFamilyHistory.RecordDateTime.ToString("MM/dd/yyyy hh:mm tt"));
                                                ResultsDocument.WriteElementString("RecordDate", itemMyFamilyHistory.RecordDateTime.ToString("MM/dd/yyyy"));
                                                ResultsDocument.WriteElementString("ActiveDate", itemMyFamilyHistory.ActiveDate.ToString("MM/dd/yyyy"));
                                                ResultsDocument.WriteElementString("InactiveDate", itemMyFamilyHistory.InactiveDate.ToString("MM/dd/yyyy"));
                                                ResultsDocument.WriteEndElement();
                                            }
                                            else
                                            {
                                                // An updated record keeps the uid from the pending
                                                // entry but takes its relationship and name from the
                                                // pending update. Notes and InactiveDate are written
                                                // empty, and all three dates get the current local
                                                // time, because the pending XML carries none of
                                                // those values.
                                                ResultsDocument.WriteStartElement("Item");
                                                ResultsDocument.WriteElementString("PatientFamilyHistoryUid", updatedPatientFamilyHistoryItem.sPatientFamilyHistoryUid);
                                                ResultsDocument.WriteElementString("HxRelationshipUid", updatedPatientFamilyHistoryItem.sHxRelationshipUid);
                                                ResultsDocument.WriteElementString("PatientUid", sPersonUid);
                                                ResultsDocument.WriteElementString("Name", updatedPatientFamilyHistoryItem.sPatientFamilyHistoryName);
                                                ResultsDocument.WriteElementString("Notes", string.Empty);
                                                ResultsDocument.WriteElementString("RecordDateTime", DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"));
                                                ResultsDocument.WriteElementString("RecordDate", DateTime.Now.ToString("MM/dd/yyyy"));
                                                ResultsDocument.WriteElementString("ActiveDate", DateTime.Now.ToString("MM/dd/yyyy"));
                                                ResultsDocument.WriteElementString("InactiveDate", string.Empty);
                                                ResultsDocument.WriteEndElement();
                                            }
                                        }
                                    }
                                }
                            }

                            // Also add new items in the list (not saved in the database yet)
                            foreach (PatientFamilyHistoryItem addPatientSocialHistory in lstPendingAddPatientFamilyHistoryItems)
                            {
                                // Pending adds are written after all stored records, in the order
                                // they appear in the survey XML. An add passes when no filter is
                                // given or when its uid matches the filter, and it gets the same
                                // empty Notes and current-time dates as an updated record.
                                if (string.IsNullOrEmpty(sPersonFamilyHistoryUid) == true || string.Compare(addPatientSocialHistory.sPatientFamilyHistoryUid, sPersonFamilyHistoryUid, true) == 0)
                                {
                                    ResultsDocument.WriteStartElement("Item");
                                    ResultsDocument.WriteElementString("PatientFamilyHistoryUid", addPatientSocialHistory.sPatientFamilyHistoryUid);
                                    ResultsDocument.WriteElementString("HxRelationshipUid", addPatientSocialHistory.sHxRelationshipUid);
                                    ResultsDocument.WriteElementString("PatientUid", sPersonUid);
                                    ResultsDocument.WriteElementString("Name", addPatientSocialHistory.sPatientFamilyHistoryName);
                                    ResultsDocument.WriteElementString("Notes", string.Empty);
                                    ResultsDocument.WriteElementString("RecordDateTime", DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"));
                                    ResultsDocument.WriteElementString("RecordDate", DateTime.Now.ToString("MM/dd/yyyy"));
                                    ResultsDocument.WriteElementString("ActiveDate", DateTime.Now.ToString("MM/dd/yyyy"));
                                    ResultsDocument.WriteElementString("InactiveDate", string.Empty);
                                    ResultsDocument.WriteEndElement();
                                }
                            }
                        }

                        #endregion

                        // Closes the PatientFamilyHistory element. This call is inside the same
                        // condition that opened it, so the start and end calls stay paired.
                        ResultsDocument.WriteEndElement();
                    }

                    // Retrieve all active family History Disease
                    PatientFamilyHistoryDiseaseFactory myPatientFamilyHistoryDiseaseFactory = new PatientFamilyHistoryDiseaseFactory(oc);
                    // FindAllObjects loads every disease row, not only this patient's. The
                    // ownership scan below narrows them to the patient by using
                    // lstMyFamilyHistory.
                    IEntityObjectList<PatientFamilyHistoryDisease> lstMyFamilyHistoryDisease = myPatientFamilyHistoryDiseaseFactory.FindAllObjects();

                    // Sorts by RecordDateTime, newest first, so disease rows are written in that
                    // order.
                    lstMyFamilyHistoryDisease.Sort("RecordDateTime", SortDirection.Descending);

                    // Disease
                    ResultsDocument.WriteStartElement("PatientFamilyHistoryDisease");

                    #region Loop Through and Write Results for Database Items

                    // Unlike PatientFamilyHistory, the PatientFamilyHistoryDisease element is
                    // always written. It is empty when nothing matches or when the filter is
                    // Guid.Empty's string.
                    if (string.IsNullOrEmpty(sPersonFamilyHistoryUid) == true || (sPersonFamilyHistoryUid != Guid.Empty.ToString()))
                    {
                        foreach (PatientFamilyHistoryDisease itemMyFamilyHistoryDisease in lstMyFamilyHistoryDisease)
                        {
                            // Uses the same current-date test as for family history records,
                            // applied to the disease row's own ActiveDate and InactiveDate.
                            if (NeoDate.Compare(itemMyFamilyHistoryDisease.ActiveDate, (NeoDate)DateTime.Now) <= 0)
                            {
                                if (itemMyFamilyHistoryDisease.InactiveDate == NeoDate.Null || NeoDate.Compare(itemMyFamilyHistoryDisease.InactiveDate, (NeoDate)DateTime.Now) >= 0)
                                {
                                    // Only include diseases belonging to this patient's family history
                                    bool bPatientItem = false;
                                    // A disease belongs to the patient when its
                                    // PatientFamilyHistoryUid matches any stored record. This
                                    // takes a linear scan of lstMyFamilyHistory for every disease
                                    // row. The scan does not check dates, so a record outside its
                                    // active window still claims its diseases.
                                    foreach (PatientFamilyHistory itemPatientFamilyHistory in lstMyFamilyHistory)
                                    {
                                        if (string.Compare(itemPatientFamilyHistory.PatientFamilyHistoryUid.ToString(), itemMyFamilyHistoryDisease.PatientFamilyHistoryUid.ToString(), true) == 0)
                                        {
                                            bPatientItem = true;
                                            break;
                                        }
                                    }
                                    if (bPatientItem == false)
                                    {
                                        continue;
                                    }

                                    // If we are only interested in a specific family history item check if this belongs to it
                                    if (string.IsNullOrEmpty(sPersonFamilyHistoryUid) == false)
                                    {
                                        // With a filter, only diseases attached to that one family
                                        // history record are kept.
                                        if (string.Compare(itemMyFamilyHistoryDisease.PatientFamilyHistoryUid.ToString(), sPersonFamilyHistoryUid, true) != 0)
                                        {
                                            continue;
                                        }
                                    }

                                    // Check if this is a removed item
                                    if (lstPendingDeletePatientSocialHistoryUids.Contains(itemMyFamilyHistoryDisease.PatientFamilyHistoryUid.ToString()) == false)
                                    {
                                        // Check if this is not an Updated Family History
                                        bool bAddItem = true;
                                        // Diseases of a record that has a pending update are left
                                        // out here, because the update loop further down writes
                                        // that record's pending disease list in their place. For
                                        // example, a stored record with diseases A and B and a
                                        // pending update that lists only C produces a single row,
                                        // for C.
                                        if (lstPendingUpdatePatientFamilyHistoryItems.Count > 0)
                                        {
                                            foreach (PatientFamilyHistoryItem pendingUpdatePatientFamilyHistoryItem in lstPendingUpdatePatientFamilyHistoryItems)
                                            {
                                                if (string.Compare(pendingUpdatePatientFamilyHistoryItem.sPatientFamilyHistoryUid, itemMyFamilyHistoryDisease.PatientFamilyHistoryUid.ToString(), true) == 0)
                                                {
                                                    bAddItem = false;
                                                    break;
                                                }
                                            }
                                        }

                                        // Either added or not updated - include it in the family history
                                        if (bAddItem == true)
                                        {
                                            // Write Data
                                            ResultsDocument.WriteStartElement("Item");
                                            // PatientFamilyHistoryDiseaseUid, DiseaseUid, Name and
                                            // InactiveDate come from the stored row.
                                            // RecordDateTime and ActiveDate are written with the
                                            // current time, not the row's stored values.
                                            ResultsDocument.WriteElementString("PatientFamilyHistoryDiseaseUid", itemMyFamilyHistoryDisease.PatientFamilyHistoryDiseaseUid.ToString());
                                            ResultsDocument.WriteElementString("PatientFamilyHistoryUid", itemMyFamilyHistoryDisease.PatientFamilyHistoryUid.ToString());
                                            ResultsDocument.WriteElementString("DiseaseUid", itemMyFamilyHistoryDisease.DiseaseUid.ToString());
                                            ResultsDocument.WriteElementString("Name", itemMyFamilyHistoryDisease.Name);
                                            ResultsDocument.WriteElementString("RecordDateTime", DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"));
                                            ResultsDocument.WriteElementString("ActiveDate", DateTime.Now.ToString("MM/dd/yyyy"));
                                            ResultsDocument.WriteElementString("InactiveDate", itemMyFamilyHistoryDisease.InactiveDate.ToString("MM/dd/yyyy"));
                                            ResultsDocument.WriteEndElement();

                                            // Build Missing Family History Disease List
                                            lMissingDiseaseUids.Add(itemMyFamilyHistoryDisease.DiseaseUid);
                                        }
                                    }
                                }
                            }
                        }

                        // Each pending added record adds one row per disease it lists, subject to
                        // the same uid filter. PatientFamilyHistoryDiseaseUid is written as
                        // Guid.Empty's string because no disease row exists yet.
                        foreach (PatientFamilyHistoryItem itemAddedPatientFamilyHistory in lstPendingAddPatientFamilyHistoryItems)
                        {
                            if (string.IsNullOrEmpty(sPersonFamilyHistoryUid) == true || string.Compare(itemAddedPatientFamilyHistory.sPatientFamilyHistoryUid, sPersonFamilyHistoryUid, true) == 0)
                            {
                                // Every disease uid written here also goes into
                                // lMissingDiseaseUids. new Guid throws on a uid that is not valid
                                // guid text, and the catch then replaces the whole response with
                                // an error.
                                foreach (DiseaseItem diseaseItem in itemAddedPatientFamilyHistory.lstDiseases)
                                {
                                    ResultsDocument.WriteStartElement("Item");
                                    ResultsDocument.WriteElementString("PatientFamilyHistoryDiseaseUid", Guid.Empty.ToString());
                                    ResultsDocument.WriteElementString("PatientFamilyHistoryUid", itemAddedPatientFamilyHistory.sPatientFamilyHistoryUid.ToString());
                                    ResultsDocument.WriteElementString("DiseaseUid", diseaseItem.sDiseaseUid.ToString());
                                    ResultsDocument.WriteElementString("Name", diseaseItem.sDiseaseName);
                                    ResultsDocument.WriteElementString("RecordDateTime", DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"));
                                    ResultsDocument.WriteElementString("ActiveDate", DateTime.Now.ToString("MM/dd/yyyy"));
                                    ResultsDocument.WriteElementString("InactiveDate", string.Empty);
                                    ResultsDocument.WriteEndElement();

                                    // Build Missing Family History Disease List
                                    lMissingDiseaseUids.Add(new Guid(diseaseItem.sDiseaseUid));
                                }
                            }
                        }

                        // Pending updates are written the same way as pending adds. Together with
                        // the skip above, a record's pending disease list fully replaces its
                        // stored diseases in the output.
                        foreach (PatientFamilyHistoryItem itemUpdatedPatientFamilyHistory in lstPendingUpdatePatientFamilyHistoryItems)
                        {
                            if (string.IsNullOrEmpty(sPersonFamilyHistoryUid) == true || string.Compare(itemUpdatedPatientFamilyHistory.sPatientFamilyHistoryUid, sPersonFamilyHistoryUid, true) == 0)
                            {
                                foreach (DiseaseItem diseaseItem in itemUpdatedPatientFamilyHistory.lstDiseases)
                                {
                                    ResultsDocument.WriteStartElement("Item");
                                    ResultsDocument.WriteElementString("PatientFamilyHistoryDiseaseUid", Guid.Empty.ToString());
                                    ResultsDocument.WriteElementString("PatientFamilyHistoryUid", itemUpdatedPatientFamilyHistory.sPatientFamilyHistoryUid.ToString());
                                    ResultsDocument.WriteElementString("DiseaseUid", diseaseItem.sDiseaseUid.ToString());
                                    ResultsDocument.WriteElementString("Name", diseaseItem.sDiseaseName);
                                    ResultsDocument.WriteElementString("RecordDateTime", DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"));
                                    ResultsDocument.WriteElementString("ActiveDate", DateTime.Now.ToString("MM/dd/yyyy"));
                                    ResultsDocument.WriteElementString("InactiveDate", string.Empty);
                                    ResultsDocument.WriteEndElement();

                                    // Build Missing Family History Disease List
                                    lMissingDiseaseUids.Add(new Guid(diseaseItem.sDiseaseUid));
                                }
                            }
                        }
                    }
                    #endregion

                    // Closes PatientFamilyHistoryDisease. It is written outside the filter
                    // condition, so it always balances the unconditional start call.
                    ResultsDocument.WriteEndElement();

                    // List Disease
                    ResultsDocument.WriteStartElement("ListDisease");
                    // With Retrieve set, this writes only active family diseases, sorted by name,
                    // each with a Selected flag. Otherwise it writes every ListDisease row,
                    // unsorted and unmarked, and then pending diseases whose uids are not in that
                    // table.
                    if (bRetrieveDisease == true)
                    {
                        #region Database Search
                        using (new ObjectContextUnloadType(oc, new Type[] { typeof(ListDisease) }))
                        {
                            FetchSpecification<ListDisease> fs = new FetchSpecification<ListDisease>(oc);
                            // Qualifier.Format fills its placeholders in order, so this keeps the
                            // rows where IsFamilyDisease is true and Inactive is false.
                            fs.Qualifier = Qualifier.Format("IsFamilyDisease={0} AND Inactive={1}", true, false);
                            IEntityObjectList<ListDisease> lstListDisease = fs.GetObjects(false);
                            lstListDisease.Sort("Name", SortDirection.Ascending);
                            foreach (ListDisease itemListDisease in lstListDisease)
                            {
                                ResultsDocument.WriteStartElement("Item");
                                ResultsDocument.WriteElementString("DiseaseUid", itemListDisease.DiseaseUid.ToString());
                                ResultsDocument.WriteElementString("Name", itemListDisease.Name);

                                // lMissingDiseaseUids holds every disease uid written in the
                                // disease section, so Selected is TRUE only for diseases the
                                // response already shows for this patient. The list stays empty
                                // when the filter is Guid.Empty's string, and then every disease
                                // is FALSE.
                                if (lMissingDiseaseUids.Contains(itemListDisease.DiseaseUid) == true)
                                {
                                    ResultsDocument.WriteElementString("Selected", "TRUE");
                                }
                                else
                                {
                                    ResultsDocument.WriteElementString("Selected", "FALSE");
                                }

                                ResultsDocument.WriteEndElement();
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // List Disease - Database Search
                        #region Database Search
                        ListDiseaseFactory myListDiseaseFactory = new ListDiseaseFactory(oc);
                        // Writes every ListDisease row, with no Inactive or IsFamilyDisease filter
                        // and no sort.
                        IEntityObjectList<ListDisease> lstListDisease = myListDiseaseFactory.FindAllObjects();

                        foreach (ListDisease itemListDisease in lstListDisease)
                        {
                            ResultsDocument.WriteStartElement("Item");
                            ResultsDocument.WriteElementString("DiseaseUid", itemListDisease.DiseaseUid.ToString());
                            ResultsDocument.WriteElementString("Name", itemListDisease.Name);
                            ResultsDocument.WriteEndElement();
                        }
                        #endregion

                        #region Pending Search
                        foreach (PatientFamilyHistoryItem itemAddedPatientFamilyHistory in lstPendingAddPatientFamilyHistoryItems)
                        {
                            // bAddItem starts true for each pending record and is reset after
                            // every disease, so each disease is tested on its own. A disease
                            // already in lstListDisease is skipped. Any other is written with the
                            // name cached in the pending XML. The same uid listed in two pending
                            // records is written twice, because output rows are never checked
                            // against each other.
                            bool bAddItem = true;
                            foreach (DiseaseItem diseaseItem in itemAddedPatientFamilyHistory.lstDiseases)
                            {
                                // Cross Reference Against List Disease
                                foreach (ListDisease itemListDisease in lstListDisease)
                                {
                                    // Compares without regard to case, as a linear scan of the
                                    // whole disease table for every pending disease.
                                    if (string.Compare(diseaseItem.sDiseaseUid, itemListDisease.DiseaseUid.ToString(), true) == 0)
                                    {
                                        bAddItem = false;
                                        break;
                                    }
                                }

                                // Later disease - include it in List
                                if (bAddItem == true)
                                {
                                    ResultsDocument.WriteStartElement("Item");
                                    ResultsDocument.WriteElementString("DiseaseUid", diseaseItem.sDiseaseUid.ToString());
                                    ResultsDocument.WriteElementString("Name", diseaseItem.sDiseaseName);
                                    ResultsDocument.WriteEndElement();
                                }

                                // Reset
                                bAddItem = true;
                            }
                        }

                        // Pending updates are cross-checked the same way. Here the flag is
                        // declared per disease, so the reset at the end makes no difference.
                        foreach (PatientFamilyHistoryItem itemUpdatedPatientFamilyHistory in lstPendingUpdatePatientFamilyHistoryItems)
                        {
                            foreach (DiseaseItem diseaseItem in itemUpdatedPatientFamilyHistory.lstDiseases)
                            {
                                bool bAddItem = true;
                                // Cross Reference Against List Disease
                                foreach (ListDisease itemListDisease in lstListDisease)
                                {
                                    if (string.Compare(diseaseItem.sDiseaseUid, itemListDisease.DiseaseUid.ToString(), true) == 0)
                                    {
                                        bAddItem = false;
                                        break;
                                    }
                                }

                                // Later disease - include it in List
                                if (bAddItem == true)
                                {
                                    ResultsDocument.WriteStartElement("Item");
                                    ResultsDocument.WriteElementString("DiseaseUid", diseaseItem.sDiseaseUid.ToString());
                                    ResultsDocument.WriteElementString("Name", diseaseItem.sDiseaseName);
                                    ResultsDocument.WriteEndElement();
                                }

                                // Reset
                                bAddItem = true;
                            }
                        }
                        #endregion
                    }
                    ResultsDocument.WriteEndElement();

                    // List HxRelationship
                    ResultsDocument.WriteStartElement("ListHxRelationship");
                    // With Retrieve set, this writes only active relationships, each with
                    // AllowMultipleUsage. Otherwise it writes every relationship without
                    // AllowMultipleUsage, and then pending relationships whose uids are not in the
                    // table.
                    if (bRetrieveHxRelationship == true)
                    {
                        #region Database Search
                        using (new ObjectContextUnloadType(oc, new Type[] { typeof(ListHxRelationship) }))
                        {
                            FetchSpecification<ListHxRelationship> fs = new FetchSpecification<ListHxRelationship>(oc);
                            // Keeps only the rows whose Inactive flag is false. These rows are
                            // written in the order the fetch returns them, since no sort is
                            // applied.
                            fs.Qualifier = Qualifier.Format("Inactive={0}", false);
                            IEntityObjectList<ListHxRelationship> lstListHxRelationship = fs.GetObjects(false);
                            foreach (ListHxRelationship itemListHxRelationship in lstListHxRelationship)
                            {
                                ResultsDocument.WriteStartElement("Item");
                                ResultsDocument.WriteElementString("HxRelationshipUid", itemListHxRelationship.HxRelationshipUid.ToString());
                                ResultsDocument.WriteElementString("Name", itemListHxRelationship.Name);
                                // A relationship whose degree is not one of the three known uids
                                // gets 999999 from GetDegreeRelatedDisplayOrder.
                                ResultsDocument.WriteElementString("DegreeRelatedDisplayOrder", GetDegreeRelatedDisplayOrder(itemListHxRelationship.DegreeRelatedUid));
                                ResultsDocument.WriteElementString("AllowMultipleUsage", itemListHxRelationship.AllowMultipleUsage.ToString());
                                ResultsDocument.WriteEndElement();
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        // List HxRelationship - Database Search
                        #region Database Searhc
                        ListHxRelationshipFactory listHxRelationshipFactory = new ListHxRelationshipFactory(oc);
                        // Writes every ListHxRelationship row, active or not, in fetch order.
                        IEntityObjectList<ListHxRelationship> lstListHxRelationship = listHxRelationshipFactory.FindAllObjects();

                        foreach (ListHxRelationship itemListHxRelationship in lstListHxRelationship)
                        {
                            ResultsDocument.WriteStartElement("Item");
                            ResultsDocument.WriteElementString("HxRelationshipUid", itemListHxRelationship.HxRelationshipUid.ToString());
                            ResultsDocument.WriteElementString("Name", itemListHxRelationship.Name);
                            ResultsDocument.WriteElementString("DegreeRelatedDisplayOrder", GetDegreeRelatedDisplayOrder(itemListHxRelationship.DegreeRelatedUid));
                            ResultsDocument.WriteEndElement();
                        }
                        #endregion

                        #region Pending Search
                        // Pending items that we just added might not have been saved to the database yet - cross reference the list with our pending items
                        foreach (PatientFamilyHistoryItem itemAddedPatientFamilyHistory in lstPendingAddPatientFamilyHistoryItems)
                        {
                            // Makes one check per pending record: its relationship uid against
                            // every listed relationship, ignoring case. An unmatched uid is
                            // written with the name and display order cached in the pending XML.
                            // Two pending records that share an unknown relationship produce two
                            // items.
                            bool bAddItem = true;
                            // Cross Reference Against List HxRelationship
                            foreach (ListHxRelationship itemListHxRelationship in lstListHxRelationship)
                            {
                                if (string.Compare(itemAddedPatientFamilyHistory.sHxRelationshipUid, itemListHxRelationship.HxRelationshipUid.ToString(), true) == 0)
                                {
                                    bAddItem = false;
                                    break;
                                }
                            }

                            // Later HxRelationship - include it in List
                            if (bAddItem == true)
                            {
                                ResultsDocument.WriteStartElement("Item");
                                ResultsDocument.WriteElementString("HxRelationshipUid", itemAddedPatientFamilyHistory.sHxRelationshipUid.ToString());
                                ResultsDocument.WriteElementString("Name", itemAddedPatientFamilyHistory.sHxRelationshipName);
                                ResultsDocument.WriteElementString("DegreeRelatedDisplayOrder", itemAddedPatientFamilyHistory.sDegreeRelatedDisplayOrder);
                                ResultsDocument.WriteEndElement();
                            }
                        }

                        // Pending items that we just updated might not have been saved to the database yet - cross reference the list with our pending items
                        foreach (PatientFamilyHistoryItem itemUpdatedPatientFamilyHistory in lstPendingUpdatePatientFamilyHistoryItems)
                        {
                            // Pending updates are handled the same way as pending adds, so a
                            // relationship is written once per pending record that uses it.
                            bool bAddItem = true;
                            // Cross Reference Against List HxRelationship
                            foreach (ListHxRelationship itemListHxRelationship in lstListHxRelationship)
                            {
                                if (string.Compare(itemUpdatedPatientFamilyHistory.sHxRelationshipUid, itemListHxRelationship.HxRelationshipUid.ToString(), true) == 0)
                                {
                                    bAddItem = false;
                                    break;
                                }
                            }

                            // Later Relationship - include it in List
                            if (bAddItem == true)
                            {
                                ResultsDocument.WriteStartElement("Item");
                                ResultsDocument.WriteElementString("HxRelationshipUid", itemUpdatedPatientFamilyHistory.sHxRelationshipUid.ToString());
                                ResultsDocument.WriteElementString("Name", itemUpdatedPatientFamilyHistory.sHxRelationshipName);
                                ResultsDocument.WriteElementString("DegreeRelatedDisplayOrder", itemUpdatedPatientFamilyHistory.sDegreeRelatedDisplayOrder);
                                ResultsDocument.WriteEndElement();
                            }
                        }
                        #endregion
                    }
                    // Closes ListHxRelationship.
                    ResultsDocument.WriteEndElement();

                    #endregion

                    // Closes Results. The next call closes the Response element that was opened
                    // first, which leaves the writer balanced for CloseOutputDocument.
                    ResultsDocument.WriteEndElement();
                    ResultsDocument.WriteEndElement(); // Results 
                    sMessage = CloseOutputDocument();
                }
            }
            catch (Exception ex)
            {
                // On failure, the writer is closed first and its return value is ignored, so none
                // of the partial output is returned. The caller instead gets an error response
                // that names the request method and carries the exception message.
                CloseOutputDocument();
                sMessage = BuildPatientPortalErrorResponse("ProcessFamilyHistory.GetFamilyHistoryData", new List<string>(new string[] { ex.Message }));
            }

            return sMessage;
        }

        #region Helper Function

        /// <summary>
        /// Maps a degree uid to a display order string: first, second and third degree give "1",
        /// "2" and "3". Any other uid gives "999999", which is larger than all three. No lookup is
        /// done here, only comparisons against the three fields.
        /// </summary>
        private string GetDegreeRelatedDisplayOrder(Guid DegreeRelatedUid)
        {
            string sDegreeRelatedDisplayOrder = String.Empty;

            if (DegreeRelatedUid == RelationshipDegree_1st)
            {
                sDegreeRelatedDisplayOrder = "1";
            }
            else if (DegreeRelatedUid == RelationshipDegree_2nd)
            {
                sDegreeRelatedDisplayOrder = "2";
            }
            else if (DegreeRelatedUid == RelationshipDegree_3rd)
            {
                sDegreeRelatedDisplayOrder = "3";
            }
            else
            {
                sDegreeRelatedDisplayOrder = "999999";
            }

            return sDegreeRelatedDisplayOrder;
        }

        #endregion
        
        /// <summary>
        /// Applies one action to the pending family history kept in the survey XML, and never
        /// changes PatientFamilyHistory records directly. The request supplies the person uid, the
        /// patient name (used only in the XML comment), the action, and the item's uid, name,
        /// relationship uid and disease uids. An action other than ADD, UPDATE or DELETE leaves the
        /// lists unchanged, but the survey is still rewritten and the context saved. The response
        /// holds only PersonUid, or an error response if anything throws.
        /// </summary>
        public string SavePatientFamilyHistoryData(IDBContext idbContext, XmlDocument xActionAndParams)
        {
            string sMessage = String.Empty;

            try
            {
                // Get Params
                string sPersonUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PersonUids/Uid");
                string sPatientName = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PatientName/Value");

                // Action
                string sAction = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/Action/Value");

                // Single Item
                PatientFamilyHistoryItem addPatientFamilyHistoryItem = new PatientFamilyHistoryItem();
                // This item is a working copy. The actions below copy its values into list
                // entries, so the lists never hold a reference to it.
                addPatientFamilyHistoryItem.sPatientFamilyHistoryUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PatientFamilyHistoryUids/Uid");
                addPatientFamilyHistoryItem.sPatientFamilyHistoryName = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/PatientFamilyHistoryName/Value");
                addPatientFamilyHistoryItem.sHxRelationshipUid = GetNodeValue(xActionAndParams, "//ClientRequest/InputArguments/HxRelationshipUid/Uid");

                // Optional items are filled in later from the lists
                addPatientFamilyHistoryItem.sHxRelationshipName = String.Empty;
                // updateListHxRelationshipValues fills these values before serializing. They stay
                // empty if the relationship uid has no ListHxRelationship row.
                addPatientFamilyHistoryItem.sDegreeRelatedDisplayOrder = String.Empty;
                addPatientFamilyHistoryItem.sAllowMultipleUsage = String.Empty;
                
                // Diseases
                XmlNodeList myDiseaseXmlNodes = xActionAndParams.SelectNodes("//ClientRequest/InputArguments/PatientFamilyHistoryDisease/DiseaseUid");
                // One DiseaseItem is created per DiseaseUid node, in document order. Names start
                // empty and are filled by updateListDiseaseValues, and a uid with no ListDisease
                // row keeps an empty name.
                foreach (XmlNode itemDisease in myDiseaseXmlNodes)
                {
                    addPatientFamilyHistoryItem.lstDiseases.Add(new DiseaseItem() { sDiseaseUid = itemDisease.InnerText, sDiseaseName = String.Empty });
                }

                // Initialize the Output Document
                InitialOutputDocument();

                // Write Results
                ResultsDocument.WriteStartElement(ElementName_Response);
                // The response carries only PersonUid. The client learns nothing about the
                // resulting pending lists from this call.
                ResultsDocument.WriteStartElement(ElementName_Response_Results);
                ResultsDocument.WriteElementString("PersonUid", sPersonUid);

                // Save information
                using (ObjectContext oc = idbContext.GetObjectContext("SavePatientFamilyHistoryData", true))
                {
                    // Patient Family History
                    List<String> lDeletePatientFamilyHistoryUids = new List<String>();
                    List<PatientFamilyHistoryItem> lAddPatientFamilyHistoryItems = new List<PatientFamilyHistoryItem>();
                    List<PatientFamilyHistoryItem> lUpdatePatientFamilyHistoryItems = new List<PatientFamilyHistoryItem>();

                    // Get pending data
                    MessageFactory messageFactory = null;
                    IEntityObjectList<Message> messageList = null;
                    MessageSurveyFactory messageSurveyFactory = null;
                    MessageSurvey messageSurvey = null;
                    // Unlike the read path, this always loads pending data. It keeps the message,
                    // the survey and their factories so updateDatabaseObjects can rewrite the
                    // existing survey instead of creating a new one.
                    getPendingPatientFamilyHistoryUpdates(sPersonUid, ref messageFactory, ref messageList, ref messageSurveyFactory, ref messageSurvey, ref lDeletePatientFamilyHistoryUids, ref lAddPatientFamilyHistoryItems, ref lUpdatePatientFamilyHistoryItems, oc);

                    // Update Pending Items
                    bool bFound = false;

                    // Action names match without regard to case. ADD always appends a fresh copy,
                    // even when the same uid is already pending, so sending the same ADD twice
                    // leaves two entries with that uid.
                    if (string.Compare(sAction, "ADD", true) == 0)
                    {
                        this.addPatientFamilyHistoryItem(addPatientFamilyHistoryItem, lAddPatientFamilyHistoryItems);
                        bFound = true;
                    }
                    else if (string.Compare(sAction, "UPDATE", true) == 0)
                    {
                        // Check pending add items
                        foreach (PatientFamilyHistoryItem pendingAddPatientFamilyHistoryItem in lAddPatientFamilyHistoryItems)
                        {
                            // UPDATE edits in place. A matching pending add is overwritten first,
                            // so a record that was never saved stays an add. Otherwise a matching
                            // pending update is overwritten. Otherwise a new update entry is
                            // appended.
                            if (string.Compare(addPatientFamilyHistoryItem.sPatientFamilyHistoryUid, pendingAddPatientFamilyHistoryItem.sPatientFamilyHistoryUid, true) == 0)
                            {
                                copyPatientFamilyHistoryItem(addPatientFamilyHistoryItem, pendingAddPatientFamilyHistoryItem);
                                bFound = true;
                                break;
                            }
                        }

                        // Not found in add - check the update items
                        if (bFound == false)
                        {
                            foreach (PatientFamilyHistoryItem pendingAddPatientFamilyHistoryItem in lUpdatePatientFamilyHistoryItems)
                            {
                                // Matches on the same uid as the add-list search above, here by
                                // upper-casing both strings before comparing.
                                if (pendingAddPatientFamilyHistoryItem.sPatientFamilyHistoryUid.ToUpper() == addPatientFamilyHistoryItem.sPatientFamilyHistoryUid.ToUpper())
                                {
                                    copyPatientFamilyHistoryItem(addPatientFamilyHistoryItem, pendingAddPatientFamilyHistoryItem);
                                    bFound = true;
                                    break;
                                }
                            }
                        }

                        // Still not yet
                        if (bFound == false)
                        {
                            // Appends a fresh copy, so the pending list does not share the working
                            // item.
                            PatientFamilyHistoryItem newAddPatientFamilyHistoryItem = new PatientFamilyHistoryItem();
                            copyPatientFamilyHistoryItem(addPatientFamilyHistoryItem, newAddPatientFamilyHistoryItem);
                            lUpdatePatientFamilyHistoryItems.Add(newAddPatientFamilyHistoryItem);
                            bFound = true;
                        }
                    }
                    else if (string.Compare(sAction, "DELETE", true) == 0)
                    {
                        // Remove from the add and update lists
                        PatientFamilyHistoryItem patientFamilyHistoryItemToRemove = null;
                        // DELETE first looks for a matching pending add. If one is found it is
                        // removed, and the uid never reaches the delete list, because that record
                        // exists only in the pending XML. Otherwise any matching pending update is
                        // removed, and the uid is always added to the delete list. For example,
                        // deleting a stored record that has a pending update removes the update
                        // entry and lists the uid under Delete.
                        foreach (PatientFamilyHistoryItem pendingPatientFamilyHistoryItem in lAddPatientFamilyHistoryItems)
                        {
                            if (string.Compare(pendingPatientFamilyHistoryItem.sPatientFamilyHistoryUid, addPatientFamilyHistoryItem.sPatientFamilyHistoryUid, true) == 0)
                            {
                                patientFamilyHistoryItemToRemove = pendingPatientFamilyHistoryItem;
                                break;
                            }
                        }

                        if (patientFamilyHistoryItemToRemove != null)
                        {
                            lAddPatientFamilyHistoryItems.Remove(patientFamilyHistoryItemToRemove);
                            bFound = true;
                        }

                        if (bFound == false)
                        {
                            foreach (PatientFamilyHistoryItem pendingPatientFamilyHistoryItem in lUpdatePatientFamilyHistoryItems)
                            {
                                if (string.Compare(pendingPatientFamilyHistoryItem.sPatientFamilyHistoryUid, addPatientFamilyHistoryItem.sPatientFamilyHistoryUid, true) == 0)
                                {
                                    patientFamilyHistoryItemToRemove = pendingPatientFamilyHistoryItem;
                                    break;
                                }
                            }

                            if (patientFamilyHistoryItemToRemove != null)
                            {
                                lUpdatePatientFamilyHistoryItems.Remove(patientFamilyHistoryItemToRemove);
                                bFound = true;
                            }

                            // Add to delete list
                            lDeletePatientFamilyHistoryUids.Add(addPatientFamilyHistoryItem.sPatientFamilyHistoryUid);
                            bFound = true;
                        }
                    }

                    // Create XmlDocument with the pending patient history items
                    XmlDocument xdocPendingPatientFamilyHistoryItems = createPendingPatientFamilyHistoryXmlDocument(sPersonUid, sPatientName, lDeletePatientFamilyHistoryUids, lAddPatientFamilyHistoryItems, lUpdatePatientFamilyHistoryItems, oc);

                    // Update database objects
                    updateDatabaseObjects(sPersonUid, messageFactory, messageList, messageSurveyFactory, messageSurvey, xdocPendingPatientFamilyHistoryItems, oc);

                    // Save Changes
                    oc.SaveChanges(true, 30);
                }

                // The results elements are closed only after the context has saved. If any step
                // inside the using block throws, the catch returns an error response instead.
                ResultsDocument.WriteEndElement();
                ResultsDocument.WriteEndElement();
                sMessage = CloseOutputDocument();
            }
            catch (Exception ex)
            {
                CloseOutputDocument();
                sMessage = BuildPatientPortalErrorResponse("ProcessFamilyHistory.SavePatientFamilyHistoryData", new List<string>(new string[] { ex.Message }));
            }

            return sMessage;
        }

        #region Helper Functions

        /// <summary>
        /// Stores the pending XML in a message survey. It reuses the first incomplete message found
        /// earlier or, when there is none, creates a new routine patient input family history
        /// message created by and belonging to the person. It makes sure the message has a
        /// MessageTC object, sets the reason and modification stamps, and creates a survey if none
        /// was found. The factories must be the ones set by getPendingPatientFamilyHistoryUpdates,
        /// because the else branch and the survey creation use them directly.
        /// </summary>
        private void updateDatabaseObjects(string sPersonUid, MessageFactory messageFactory, IEntityObjectList<Message> messageList, MessageSurveyFactory messageSurveyFactory, MessageSurvey messageSurvey, XmlDocument xdocPendingPatientFamilyHistoryItems, ObjectContext oc)
        {
            Message message = null;

            // If there are existing surveys with incomplete messages - we can try to add or update new survey data to the existing message, otherwise create a 
            //  new message and estasish message data criteria
            if (messageList != null && messageList.Count > 0)
            {
                // Only the first incomplete message is reused. Any other matching messages are
                // left untouched.
                message = messageList[0];

                // Make sure that there is a message TC otherwise create one
                if (message.MessageTCMessage == null)
                {
                    // In both branches the MessageTC is created from the message uid before
                    // message.MessageTCMessage.Reason is assigned below.
                    MessageTCFactory messageTCFactory = new MessageTCFactory(oc);
                    messageTCFactory.CreateObject(message.MessageUid);
                }
            }
            else
            {
                // Create Message
                message = messageFactory.CreateObject();
                message.MessageTypeUid = MessageTypeUid_PatientInput;
                message.MessageSubTypeUid = MessageSubTypeUid_PatientFamilyHistory;
                message.MessageUrgencyUid = MessageUrgency_Routine;
                message.AutoComplete = false;
                // new Guid throws on a person uid that is not valid guid text. The caller's catch
                // then turns that into an error response, and nothing is saved.
                message.CreatedByUid = new Guid(sPersonUid);
                message.PersonUid = message.CreatedByUid;

                // Create MessageReplyTC
                MessageTCFactory messageTCFactory = new MessageTCFactory(oc);
                messageTCFactory.CreateObject(message.MessageUid);
            }

            message.MessageTCMessage.Reason = "Patient Family History update from ";
            message.LastModifiedByUid = new Guid(sPersonUid);
            // The modification time is stored in UTC and copied to the survey below, so the
            // message and its survey carry the same stamp.
            message.LastModifiedDate = DateTime.UtcNow;

            if (messageSurvey == null)
            {
                // A new survey is created only when none was found. This also covers a message
                // that exists but has no survey.
                messageSurvey = messageSurveyFactory.CreateObject();
            }

            // Make sure the message id is stored correctly for the newly created messages, while existing message survey are updated
            messageSurvey.MessageUid = message.MessageUid;
            // The whole pending XML replaces the survey's earlier contents. Because the lists were
            // loaded from that same survey and then edited, the new XML carries the earlier items
            // along with this request's change.
            messageSurvey.MessageXml = xdocPendingPatientFamilyHistoryItems.OuterXml;
            messageSurvey.LastModifiedByUid = message.LastModifiedByUid;
            messageSurvey.LastModifiedDate = message.LastModifiedDate;
        }

        /// <summary>
        /// Fills in the cached names first, then serializes the three lists into a FamilyHistory
        /// document. The document holds a comment with the patient name, PersonUid, and Delete, Add
        /// and Update sections, each written only when its list is non-empty.
        /// getPendingPatientFamilyHistoryUpdates parses this same layout, so element names here and
        /// there must stay in step. The text is written to a memory stream and loaded back as an
        /// XmlDocument.
        /// </summary>
        private XmlDocument createPendingPatientFamilyHistoryXmlDocument(string sPersonUid, string sPatientName, List<string> lstPendingDeletePatientFamilyHistoryUids, List<PatientFamilyHistoryItem> lstPendingAddPatientFamilyHistoryItems, List<PatientFamilyHistoryItem> lstPendingUpdatePatientFamilyHistoryItems, ObjectContext oc)
        {
            // Update ListHxRelationship and ListDisease values
            updateListHxRelationshipValues(ref lstPendingAddPatientFamilyHistoryItems, ref lstPendingUpdatePatientFamilyHistoryItems, oc);
            // Both lookups change the shared item objects in place. The read path later uses these
            // cached names for pending values that are missing from the tables.
            updateListDiseaseValues(ref lstPendingAddPatientFamilyHistoryItems, ref lstPendingUpdatePatientFamilyHistoryItems, oc);

            XmlDocument xdocPendingPatientFamilyHistoryItems = new XmlDocument();

            System.IO.MemoryStream myStream = new System.IO.MemoryStream();
            // Encoding.Unicode writes UTF-16 with a byte order mark, which XmlDocument.Load
            // detects when it reads the stream back.
            XmlTextWriter xmlOut = new XmlTextWriter(myStream, Encoding.Unicode);
            xmlOut.WriteStartDocument();

            // Write a comment.
            xmlOut.WriteComment(" Patient Family History Updates for " + sPatientName);
            xmlOut.WriteStartElement("FamilyHistory");
            xmlOut.WriteElementString("PersonUid", sPersonUid);

            // Write Deleted Items
            if (lstPendingDeletePatientFamilyHistoryUids.Count > 0)
            {
                xmlOut.WriteStartElement("Delete");
                foreach (string patientFamilyHistoryUid in lstPendingDeletePatientFamilyHistoryUids)
                {
                    xmlOut.WriteElementString("PatientFamilyHistoryUid", patientFamilyHistoryUid);
                }

                xmlOut.WriteEndElement();
            }

            // Write Add Items
            if (lstPendingAddPatientFamilyHistoryItems.Count > 0)
            {
                xmlOut.WriteStartElement("Add");
                addPatientFamilyHistoryItemsToXmlDocument(ref xmlOut, lstPendingAddPatientFamilyHistoryItems);

                xmlOut.WriteEndElement();
            }

            // Write Update Items
            if (lstPendingUpdatePatientFamilyHistoryItems.Count > 0)
            {
                xmlOut.WriteStartElement("Update");
                addPatientFamilyHistoryItemsToXmlDocument(ref xmlOut, lstPendingUpdatePatientFamilyHistoryItems);
                xmlOut.WriteEndElement();
            }

            xmlOut.WriteEndElement();
            // Flushing pushes all buffered output into the stream. The stream is then rewound to
            // position zero, because Load reads from the current position and the writer left it
            // at the end.
            xmlOut.Flush();

            myStream.Flush();

            // Rewind the Stream
            myStream.Position = 0;

            // Use Load() to read the XML document from the XMLTextWriter.
            xdocPendingPatientFamilyHistoryItems.Load(myStream);
            // The writer is closed only after Load has read the stream. Closing the writer also
            // closes the stream it wraps.
            xmlOut.Close();

            return xdocPendingPatientFamilyHistoryItems;
        }

        /// <summary>
        /// Collects the distinct relationship uids from both lists and fetches the matching
        /// ListHxRelationship rows with one IN condition. It then copies name, display order and
        /// AllowMultipleUsage into every pending item whose uid matches. Items with no matching row
        /// keep the values they already had. The comparison here is case-sensitive, unlike the
        /// case-insensitive matching used elsewhere in this class.
        /// </summary>
        private void updateListHxRelationshipValues(ref List<PatientFamilyHistoryItem> lstPendingAddPatientFamilyHistoryItems, ref List<PatientFamilyHistoryItem> lstPendingUpdatePatientFamilyHistoryItems, ObjectContext oc)
        {
            List<String> lstHxRelationshipUids = new List<String>();

            foreach (PatientFamilyHistoryItem itemAddPatientFamilyHistoryItem in lstPendingAddPatientFamilyHistoryItems)
            {
                // Create unique list of HxRelationship Uids
                if (lstHxRelationshipUids.Contains(itemAddPatientFamilyHistoryItem.sHxRelationshipUid) == false)
                {
                    lstHxRelationshipUids.Add(itemAddPatientFamilyHistoryItem.sHxRelationshipUid);
                }
            }

            foreach (PatientFamilyHistoryItem itemUpdatedPatientFamilyHistoryItem in lstPendingUpdatePatientFamilyHistoryItems)
            {
                // Create unique list of HxRelationship Uids
                if (lstHxRelationshipUids.Contains(itemUpdatedPatientFamilyHistoryItem.sHxRelationshipUid) == false)
                {
                    lstHxRelationshipUids.Add(itemUpdatedPatientFamilyHistoryItem.sHxRelationshipUid);
                }
            }

            // Create Qualifier
            DynamicQualifier dq = new DynamicQualifier();
            // Only distinct uids go into the IN condition, but every pending item that shares a
            // uid still receives the row's values in the loops below.
            dq.AppendInCondition("HxRelationshipUid", lstHxRelationshipUids.ToArray());
            IEntityMap defaultMap = ObjectContext.EntityMapFactory.GetMap(typeof(ListHxRelationship), true);
            FetchSpecification fsListHxRelationship = new FetchSpecification(defaultMap);
            fsListHxRelationship.Qualifier = dq.Qualifer;

            // Get HxRelationships
            ListHxRelationshipFactory factoryListHxRelationship = new ListHxRelationshipFactory(oc);
            IEntityObjectList<ListHxRelationship> lstListHxRelationship = factoryListHxRelationship.Find(fsListHxRelationship);

            // The outer loop runs over the fetched rows and the inner loops over the pending
            // items. Each row writes its values into every item with the same uid, in both lists.
            if (lstListHxRelationship != null && lstListHxRelationship.Count > 0)
            {
                foreach (ListHxRelationship itemListHxRelationship in lstListHxRelationship)
                {
                    // Set Values
                    // Add Items
                    foreach (PatientFamilyHistoryItem itemAddPatientFamilyHistoryItem in lstPendingAddPatientFamilyHistoryItems)
                    {
                        if (string.Compare(itemAddPatientFamilyHistoryItem.sHxRelationshipUid, itemListHxRelationship.HxRelationshipUid.ToString()) == 0)
                        {
                            itemAddPatientFamilyHistoryItem.sHxRelationshipName = itemListHxRelationship.Name;
                            itemAddPatientFamilyHistoryItem.sDegreeRelatedDisplayOrder = GetDegreeRelatedDisplayOrder(itemListHxRelationship.DegreeRelatedUid);
                            itemAddPatientFamilyHistoryItem.sAllowMultipleUsage = itemListHxRelationship.AllowMultipleUsage.ToString();
                        }
                    }

                    // Update Items
                    foreach (PatientFamilyHistoryItem itemUpdatePatientFamilyHistoryItem in lstPendingUpdatePatientFamilyHistoryItems)
                    {
                        if (string.Compare(itemUpdatePatientFamilyHistoryItem.sHxRelationshipUid, itemListHxRelationship.HxRelationshipUid.ToString()) == 0)
                        {
                            itemUpdatePatientFamilyHistoryItem.sHxRelationshipName = itemListHxRelationship.Name;
                            itemUpdatePatientFamilyHistoryItem.sDegreeRelatedDisplayOrder = GetDegreeRelatedDisplayOrder(itemListHxRelationship.DegreeRelatedUid);
                            itemUpdatePatientFamilyHistoryItem.sAllowMultipleUsage = itemListHxRelationship.AllowMultipleUsage.ToString();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like updateListHxRelationshipValues, but over the disease entries inside each
        /// pending item. It collects distinct uids, fetches ListDisease rows with one IN condition,
        /// and sets each matching disease's name. A disease with no row keeps its current name,
        /// which is empty for one that arrived with the request.
        /// </summary>
        private void updateListDiseaseValues(ref List<PatientFamilyHistoryItem> lstPendingAddPatientFamilyHistoryItems, ref List<PatientFamilyHistoryItem> lstPendingUpdatePatientFamilyHistoryItems, ObjectContext oc)
        {
            List<String> lstDiseaseUids = new List<String>();

            foreach (PatientFamilyHistoryItem itemAddPatientFamilyHistoryItem in lstPendingAddPatientFamilyHistoryItems)
            {
                foreach (DiseaseItem itemDisease in itemAddPatientFamilyHistoryItem.lstDiseases)
                {
                    // Create unique list of Disease Uids
                    if (lstDiseaseUids.Contains(itemDisease.sDiseaseUid) == false)
                    {
                        lstDiseaseUids.Add(itemDisease.sDiseaseUid);
                    }
                }
            }

            foreach (PatientFamilyHistoryItem itemUpdatedPatientFamilyHistoryItem in lstPendingUpdatePatientFamilyHistoryItems)
            {
                foreach (DiseaseItem itemDisease in itemUpdatedPatientFamilyHistoryItem.lstDiseases)
                {
                    // Create unique list of Disease Uids
                    if (lstDiseaseUids.Contains(itemDisease.sDiseaseUid) == false)
                    {
                        lstDiseaseUids.Add(itemDisease.sDiseaseUid);
                    }
                }
            }

            // Create Qualifier
            DynamicQualifier dq = new DynamicQualifier();
            dq.AppendInCondition("DiseaseUid", lstDiseaseUids.ToArray());
            IEntityMap defaultMap = ObjectContext.EntityMapFactory.GetMap(typeof(ListDisease), true);
            FetchSpecification fsListDisease = new FetchSpecification(defaultMap);
            fsListDisease.Qualifier = dq.Qualifer;

            // Get Diseases
            ListDiseaseFactory factoryListDisease = new ListDiseaseFactory(oc);
            IEntityObjectList<ListDisease> lstListDisease = factoryListDisease.Find(fsListDisease);

            // Every matching DiseaseItem in both lists gets the row's name, including duplicates
            // of the same uid across different items.
            if (lstListDisease != null && lstListDisease.Count > 0)
            {
                foreach (ListDisease itemListDisease in lstListDisease)
                {
                    // Set Values
                    // Add Items
                    foreach (PatientFamilyHistoryItem itemAddPatientFamilyHistoryItem in lstPendingAddPatientFamilyHistoryItems)
                    {
                        foreach (DiseaseItem itemDisease in itemAddPatientFamilyHistoryItem.lstDiseases)
                        {
                            if (string.Compare(itemDisease.sDiseaseUid, itemListDisease.DiseaseUid.ToString()) == 0)
                            {
                                itemDisease.sDiseaseName = itemListDisease.Name;
                            }
                        }
                    }

                    // Update Items
                    foreach (PatientFamilyHistoryItem itemUpdatePatientFamilyHistoryItem in lstPendingUpdatePatientFamilyHistoryItems)
                    {
                        foreach (DiseaseItem itemDisease in itemUpdatePatientFamilyHistoryItem.lstDiseases)
                        {
                            if (string.Compare(itemDisease.sDiseaseUid, itemListDisease.DiseaseUid.ToString()) == 0)
                            {
                                itemDisease.sDiseaseName = itemListDisease.Name;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes one PatientFamilyHistory element per item with its six string fields. A Diseases
        /// element, holding one Item per disease, is added only when the item has diseases. The
        /// caller must already have opened the Add or Update element that wraps these. The ref
        /// argument only passes the same writer.
        /// </summary>
        private void addPatientFamilyHistoryItemsToXmlDocument(ref XmlTextWriter xmlOut, List<PatientFamilyHistoryItem> patientFamilyHistoryItems)
        {
            foreach (PatientFamilyHistoryItem patientFamilyHistoryItem in patientFamilyHistoryItems)
            {
                xmlOut.WriteStartElement("PatientFamilyHistory");
                xmlOut.WriteElementString("PatientFamilyHistoryUid", patientFamilyHistoryItem.sPatientFamilyHistoryUid);
                xmlOut.WriteElementString("PatientFamilyHistoryName", patientFamilyHistoryItem.sPatientFamilyHistoryName);
                xmlOut.WriteElementString("HxRelationshipUid", patientFamilyHistoryItem.sHxRelationshipUid);
                xmlOut.WriteElementString("HxRelationshipName", patientFamilyHistoryItem.sHxRelationshipName);
                xmlOut.WriteElementString("DegreeRelatedDisplayOrder", patientFamilyHistoryItem.sDegreeRelatedDisplayOrder);
                xmlOut.WriteElementString("AllowMultipleUsage", patientFamilyHistoryItem.sAllowMultipleUsage);

                // Diseases
                if (patientFamilyHistoryItem.lstDiseases.Count > 0)
                {
                    xmlOut.WriteStartElement("Diseases");

                    foreach (DiseaseItem diseaseItem in patientFamilyHistoryItem.lstDiseases)
                    {
                        xmlOut.WriteStartElement("Item");
                        xmlOut.WriteElementString("DiseaseUid", diseaseItem.sDiseaseUid);
                        xmlOut.WriteElementString("DiseaseName", diseaseItem.sDiseaseName);
                        xmlOut.WriteEndElement();
                    }

                    xmlOut.WriteEndElement();
                }

                xmlOut.WriteEndElement();
            }
        }

        /// <summary>
        /// Copies every field and rebuilds the destination's disease list from new DiseaseItem
        /// objects. Later name updates on one item's diseases therefore do not reach the other
        /// item. The destination's old diseases are cleared first, so copying onto a pending entry
        /// replaces its whole disease list rather than merging into it.
        /// </summary>
        private void copyPatientFamilyHistoryItem(PatientFamilyHistoryItem sourceItem, PatientFamilyHistoryItem destinationItem)
        {
            destinationItem.sPatientFamilyHistoryUid = sourceItem.sPatientFamilyHistoryUid;
            destinationItem.sPatientFamilyHistoryName = sourceItem.sPatientFamilyHistoryName;
            destinationItem.sHxRelationshipUid = sourceItem.sHxRelationshipUid;
            destinationItem.sHxRelationshipName = sourceItem.sHxRelationshipName;
            destinationItem.sDegreeRelatedDisplayOrder = sourceItem.sDegreeRelatedDisplayOrder;
            destinationItem.sAllowMultipleUsage = sourceItem.sAllowMultipleUsage;

            destinationItem.lstDiseases.Clear();
            foreach (DiseaseItem sourceDisease in sourceItem.lstDiseases)
            {
                destinationItem.lstDiseases.Add(new DiseaseItem() { sDiseaseUid = sourceDisease.sDiseaseUid, sDiseaseName = sourceDisease.sDiseaseName });
            }
        }

        /// <summary>
        /// Appends a copy made by copyPatientFamilyHistoryItem, without checking for an existing
        /// entry with the same uid.
        /// </summary>
        private void addPatientFamilyHistoryItem(PatientFamilyHistoryItem addingItem, List<PatientFamilyHistoryItem> pendingAddPatientFamilyHistoryItems)
        {
            PatientFamilyHistoryItem newPatientFamilyHistoryItem = new PatientFamilyHistoryItem();
            copyPatientFamilyHistoryItem(addingItem, newPatientFamilyHistoryItem);
            pendingAddPatientFamilyHistoryItems.Add(newPatientFamilyHistoryItem);
        }

        /// <summary>
        /// Finds this person's incomplete messages (DateCompleted null) with the patient input type
        /// and the family history subtype, takes the survey of the first one, and parses its XML
        /// into the three output lists. Parsed entries are appended to whatever the lists already
        /// hold. Both factories are always set, messageList may be empty, and messageSurvey keeps
        /// its passed value when no survey is found.
        /// </summary>
        protected void getPendingPatientFamilyHistoryUpdates(string sPersonUid, ref MessageFactory messageFactory, ref IEntityObjectList<Message> messageList, ref MessageSurveyFactory messageSurveyFactory, ref MessageSurvey messageSurvey, ref List<String> lstPendingDeletePatientFamilyHistoryUids, ref List<PatientFamilyHistoryItem> lstPendingAddPatientFamilyHistoryItems, ref List<PatientFamilyHistoryItem> lstPendingUpdatePatientFamilyHistoryItems, ObjectContext oc)
        {
            // Get Message Factory
            messageFactory = new MessageFactory(oc);

            // Get the message associated with this set of survey results
            messageList = messageFactory.Find("(PersonUid = {0})" + "and (MessageTypeUid = {1})" + "and (MessageSubTypeUid = {2}) and (DateCompleted = null)",
                                                                                                        sPersonUid,
                                                                                                        MessageTypeUid_PatientInput,
                                                                                                        MessageSubTypeUid_PatientFamilyHistory);

            // Get the message survey associated with the message
            messageSurveyFactory = new MessageSurveyFactory(oc);
            // Only the first message's survey is read. Other incomplete messages for the same
            // person contribute nothing.
            if (messageList != null && messageList.Count > 0)
            {
                IEntityObjectList<MessageSurvey> tempMessageSurveylist = messageSurveyFactory.Find("(MessageUid = {0})",
                                                                                                        messageList[0].MessageUid);

                if (tempMessageSurveylist != null && tempMessageSurveylist.Count > 0)
                {
                    messageSurvey = tempMessageSurveylist[0];

                    XmlDocument myXmlDocument = new XmlDocument();
                    // LoadXml throws when MessageXml is not well-formed XML. The calling request's
                    // catch then returns an error response.
                    myXmlDocument.LoadXml(messageSurvey.MessageXml);

                    // Pending Delete - single string values, doesn't need to be loaded by item uid
                    XmlNodeList myXmlNodeList = myXmlDocument.SelectNodes("//FamilyHistory/Delete/PatientFamilyHistoryUid");
                    // Empty delete entries are skipped. Add and update entries below are kept even
                    // when some of their fields are missing.
                    foreach (XmlNode myNode in myXmlNodeList)
                    {
                        string sPatientFamilyHistoryUid = myNode.InnerText;
                        if (string.IsNullOrEmpty(sPatientFamilyHistoryUid) == false)
                        {
                            lstPendingDeletePatientFamilyHistoryUids.Add(sPatientFamilyHistoryUid);
                        }
                    }

                    // Pending Add
                    XmlNodeList myXmlNodeListAdd = myXmlDocument.SelectNodes("//FamilyHistory/Add/PatientFamilyHistory");
                    foreach (XmlNode myNode in myXmlNodeListAdd)
                    {
                        PatientFamilyHistoryItem pendingPatientFamilyHistoryItem = new PatientFamilyHistoryItem();

                        // Each value is read by child element name relative to the current node,
                        // so an item's fields come only from its own PatientFamilyHistory element.
                        pendingPatientFamilyHistoryItem.sPatientFamilyHistoryUid = GetNodeValue(myNode, "PatientFamilyHistoryUid");
                        pendingPatientFamilyHistoryItem.sPatientFamilyHistoryName = GetNodeValue(myNode, "PatientFamilyHistoryName");
                        pendingPatientFamilyHistoryItem.sHxRelationshipUid = GetNodeValue(myNode, "HxRelationshipUid");
                        pendingPatientFamilyHistoryItem.sHxRelationshipName = GetNodeValue(myNode, "HxRelationshipName");
                        pendingPatientFamilyHistoryItem.sDegreeRelatedDisplayOrder = GetNodeValue(myNode, "DegreeRelatedDisplayOrder");
                        pendingPatientFamilyHistoryItem.sAllowMultipleUsage = GetNodeValue(myNode, "AllowMultipleUsage");

                        // Disease entries are read from this item's own Diseases element, in
                        // document order. An item without that element gets an empty disease list.
                        XmlNodeList myXmlNodeListItem = myNode.SelectNodes("Diseases/Item");
                        foreach (XmlNode myDiseaseNode in myXmlNodeListItem)
                        {
                            pendingPatientFamilyHistoryItem.lstDiseases.Add(new DiseaseItem() { sDiseaseUid = GetNodeValue(myDiseaseNode, "DiseaseUid"), sDiseaseName = GetNodeValue(myDiseaseNode, "DiseaseName") });
                        }

                        lstPendingAddPatientFamilyHistoryItems.Add(pendingPatientFamilyHistoryItem);

                    }

                    // Pending Update
                    XmlNodeList myXmlNodeListUpdate = myXmlDocument.SelectNodes("//FamilyHistory/Update/PatientFamilyHistory");
                    foreach (XmlNode myNode in myXmlNodeListUpdate)
                    {
                        PatientFamilyHistoryItem pendingPatientFamilyHistoryItem = new PatientFamilyHistoryItem();

                        pendingPatientFamilyHistoryItem.sPatientFamilyHistoryUid = GetNodeValue(myNode, "PatientFamilyHistoryUid");
                        pendingPatientFamilyHistoryItem.sPatientFamilyHistoryName = GetNodeValue(myNode, "PatientFamilyHistoryName");
                        pendingPatientFamilyHistoryItem.sHxRelationshipUid = GetNodeValue(myNode, "HxRelationshipUid");
                        pendingPatientFamilyHistoryItem.sHxRelationshipName = GetNodeValue(myNode, "HxRelationshipName");
                        pendingPatientFamilyHistoryItem.sDegreeRelatedDisplayOrder = GetNodeValue(myNode, "DegreeRelatedDisplayOrder");
                        pendingPatientFamilyHistoryItem.sAllowMultipleUsage = GetNodeValue(myNode, "AllowMultipleUsage");

                        XmlNodeList myXmlNodeListItem = myNode.SelectNodes("Diseases/Item");
                        foreach (XmlNode myDiseaseNode in myXmlNodeListItem)
                        {
                            pendingPatientFamilyHistoryItem.lstDiseases.Add(new DiseaseItem() { sDiseaseUid = GetNodeValue(myDiseaseNode, "DiseaseUid"), sDiseaseName = GetNodeValue(myDiseaseNode, "DiseaseName") });
                        }

                        lstPendingUpdatePatientFamilyHistoryItems.Add(pendingPatientFamilyHistoryItem);
                    }
                }
            }
        }

        #endregion

        #region Helper Classes

        /// <summary>
        /// A pending disease entry, held as strings: the uid as it arrived in the request or the
        /// survey XML, and a name that is filled from ListDisease when saving.
        /// </summary>
        protected class DiseaseItem
        {
            public String sDiseaseUid { get; set; }
            public String sDiseaseName { get; set; }

            public DiseaseItem()
            {
            }
        }

        /// <summary>
        /// A pending family history entry. Every value is a string, so it passes through the survey
        /// XML without parsing. lstDiseases is created with the object and is never replaced, so
        /// code in this class adds to it and clears it rather than assigning a new list.
        /// </summary>
        protected class PatientFamilyHistoryItem
        {
            public String sPatientFamilyHistoryUid { get; set; }
            public String sPatientFamilyHistoryName { get; set; }
            public String sHxRelationshipUid { get; set; }
            public String sHxRelationshipName { get; set; }
            public String sDegreeRelatedDisplayOrder { get; set; }
            public String sAllowMultipleUsage { get; set; }

            public List<DiseaseItem> lstDiseases = new List<DiseaseItem>();

            public PatientFamilyHistoryItem()
            {
            }
        }

        #endregion
    }
}

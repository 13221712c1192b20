using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Text;

using Neo.Core;
using Neo.Framework;

using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util.ChartAccess;

namespace FrameworkBO.Util.DataFormatters
{
    #region MedicationContentSource

    /// <summary>
    /// The content source for the Medication.  Examine any field provided by Neo at the MedicationView level, then add appropriate code to format
    /// the data using this content source.  Make sure that field is added to the Medication content resource.
    /// </summary>
    internal class MedicationContentSource : ContentSourceBase
    {
        #region Public

        /// <summary>Load based on the medication sig as ObjectContext</summary>.
        /// <param name="inMedicationSigUid">Uid of the medication sig</param>
        /// <param name="inWriter">XmlTextWriter to write output</param>
        /// <param name="prefix">prefix printed if data is found</param>
        /// <param name="context">object context to use for lookups</param>
        /// <param name="fieldsRequestedDocument">the fields to include in the output</param>
        /// <param name="data">data string</param>
        /// <param name="fieldParameters">parameters configured for the fields</param>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, Guid inMedicationSigUid, string data, string fieldParameters)
        {
            writer = inWriter;
            this.Prefix = prefix;
            // The first context given is kept, and the contexts passed to later calls are ignored.
            if (this.objectContext == null)
            {
                this.objectContext = context;
            }
            if (this.LoadData(objectContext, inMedicationSigUid, fieldsRequestedDocument))
            {
                this.FormatElements();
            }
        }

        /// <summary>Load based on the medication sig as ObjectContext.  This version surrounds the data with a  PatientMedication xml tag.</summary>.
        /// <param name="inMedicationSigUid">Uid of the medication sig</param>
        /// <param name="context">object context to use for lookups</param>
        /// <param name="fieldsRequestedDocument">the fields to include in the output</param>
        /// <param name="data">data string</param>
        /// <param name="fieldParameters">parameters configured for the fields</param>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid inMedicationSigUid, string data, string fieldParameters)
        {
            if (this.objectContext == null)
            {
                this.objectContext = context;
            }
            // The PatientMedication wrapper and its uid attribute are written only when the sig
            // was found. Nothing is output otherwise.
            if (this.LoadData(objectContext, inMedicationSigUid, fieldsRequestedDocument))
            {
                this.InitializeOutput();
                writer.WriteStartElement("PatientMedication");
                writer.WriteAttributeString("PatientMedicationUid", inMedicationSigUid.ToString());
                this.FormatElements();
                writer.WriteEndElement();
            }
        }

        /// <summary>Saves and terminates the xml output as a string.</summary>.
        public override string Save()
        {
            // Returns an empty string when no output was started.
            if (writer == null)
            {
                return "";
            }
            else
            {
                return this.TerminateOutput();
            }
        }

        /// <summary>
        /// Navigate from the given object uid to a list of uids for this result element
        ///   i.e. from the Patient Chart to a list of PatientMedication Uids.  This list will then be passed
        ///   into the Patient Medication content source to be rendered.
        /// </summary>
        /// <param name="context">Object context to use for lookups</param>
        /// <param name="fromRootObject">Root object associated with fromUid</param>
        /// <param name="fromUid">Object uid to use for the root context</param>
        /// <param name="querySpecification">Use a user defined specification of which objects to return</param>
        /// <param name="restrictedPatientInfo">Restricted patient information</param>
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            List<Guid> uids = new List<Guid>();
            List<string> consentMedicationNameList = new List<string>();

            if (this.objectContext == null)
            {
                this.objectContext = context;
            }
            // The consent filter applies only when the query specification mentions
            // UserSettingUid. Names come from the _fieldName attribute of each items/item node,
            // and nodes without that attribute are skipped.
            if ((querySpecification != null) && (querySpecification.Length > 0) && (querySpecification.Contains("UserSettingUid")))
            {
                ListUserSettingFactory luf = new ListUserSettingFactory(context);
                ListUserSetting listUser = luf.FindFirst(querySpecification);
                if (listUser != null)
                {
                    UidList list = listUser.RxConsentMedication;
                    System.Xml.XmlDocument document = list.Document;
                    XmlNodeList nodes = document.SelectNodes("items/item");
                    foreach (XmlNode node in nodes)
                    {
                        XmlAttribute att = node.Attributes[_fieldName];
                        if (att != null)
                        {
                            consentMedicationNameList.Add(att.Value);
                        }
                    }
                }
            }
            // Any root object other than Patient or Visit yields an empty list.
            if (fromRootObject == "Patient")
            {
                RelPatientMedicationFactory rf = new RelPatientMedicationFactory(context);
                string query = "PatientUid = {0}";
                IEntityObjectList<RelPatientMedication> medications = rf.Find(query, fromUid);

                // An empty consent list means no filtering, so every linked medication is
                // returned. This also covers the case where no setting was found.
                if (consentMedicationNameList.Count > 0)
                {
                    MedicationSIGFactory sf = new MedicationSIGFactory(context);
                    foreach (RelPatientMedication rel in medications)
                    {
                        // Sigs that cannot be found are dropped when the consent filter is active.
                        // They are kept when it is not.
                        MedicationSIG sig = sf.FindObject(rel.MedicationSIGUid);
                        if (sig != null)
                        {
                            // Matching is by exact drug name using default string equality, so
                            // case and spacing must match.
                            if (consentMedicationNameList.Contains(sig.DrugName))
                            {
                                uids.Add(rel.MedicationSIGUid);
                            }
                        }
                    }
                }
                else
                {
                    foreach (RelPatientMedication rel in medications)
                    {
                        uids.Add(rel.MedicationSIGUid);
                    }
                }
            }
            else if (fromRootObject == "Visit")
            {
                RelVisitMedicationFactory rf = new RelVisitMedicationFactory(context);
                string query = "VisitUid = {0}";
                IEntityObjectList<RelVisitMedication> medications = rf.Find(query, fromUid);

                if (consentMedicationNameList.Count > 0)
                {
                    MedicationSIGFactory sf = new MedicationSIGFactory(context);
                    foreach (RelVisitMedication rel in medications)
                    {
                        MedicationSIG sig = sf.FindObject(rel.MedicationSIGUid);
                        if (sig != null)
                        {
                            if (consentMedicationNameList.Contains(sig.DrugName))
                            {
                                uids.Add(rel.MedicationSIGUid);
                            }
                        }
                    }
                }
                else
                {
                    foreach (RelVisitMedication rel in medications)
                    {
                        uids.Add(rel.MedicationSIGUid);
                    }
                }
            }
            return uids;
        }

        #endregion
        #region Enumerations

        /// <summary>list of fields which can be returned from this item ie list of Output handles</summary>
        /// <summary>
        /// These are the field names that can be used in the template file for the Medication content resource.
        /// Other fields are available and it is very easy to add your own, just make sure that that field is added to be recognized
        /// in the Medication content resource template file.
        /// </summary>
        public enum FieldNames
        {
            MedicationFullName,
            MedicationShortName,
            Pharmacy,
            StopDate,
            StartDate,
            MedicationClass,
            Active,
            MaintenanceDrug,
            TargetSymptom,
            HowDiscussed
        }
        #endregion
        #region Data Load & Transfer

        /// <summary>
        /// Load the MedicationSIG object into member variables based on fields needed.
        /// </summary>
        /// <returns>true if the medication sig was found</returns>
        protected bool LoadData(ObjectContext context, Guid inMedicationSigUid, string fields)
        {
            // An empty uid loads nothing and returns false, so no elements are written.
            if (inMedicationSigUid == Guid.Empty)
            {
                return false;
            }

            if (this.objectContext == null)
            {
                this.objectContext = context;
            }

            // Only the business-tier path looks up the drug class. The context-object path leaves
            // drugClassID null.
            drugClassID = null;
            if (this.UseContextObjects)         // above the business logic tier
            {
                FetchSpecification fetchSpec = new FetchSpecification(typeof(MedicationSIG));
                fetchSpec.Qualifier = Qualifier.Format("MedicationSIGUid={0}", inMedicationSigUid);
                medicationSig = objectContext.GetLocalObject<MedicationSIG>(fetchSpec);
            }
            else    // in the business logic tier
            {
                medicationSig = objectContext.GetObject<MedicationSIG>("LoadMedicationCS",
                 "@MedicationSIGUid", inMedicationSigUid);
                if (medicationSig != null)
                {
                    // The class lookup is skipped when FDB_CLASSID is null, and MedicationClass is
                    // then written only if drugClassID is non-null.
                    if (!medicationSig.IsDBNullValue("FDB_CLASSID"))
                    {
                        ViewFindDrugClassFactory drugFactory = new ViewFindDrugClassFactory(objectContext);
                        ViewFindDrugClass drug = drugFactory.FindFirst("ClassID = {0}", medicationSig.FDB_CLASSID);
                        if (drug != null)
                        {
                            drugClassID = drug.Name;
                        }
                    }
                }
            }
            return medicationSig != null;
        }

        /// <summary>
        /// Call methods in the format ContentSourceBase class for common fields which need no extra logic from medication sig fields.
        /// Also format custom fields needing logic (call FormatMedication).
        /// </summary>
        protected void FormatElements()
        {
            #region Format fields in ContentSourceBase
            bool isDeleted = false;
            string notes = null;
            bool active = false;
            bool hasPatientMedication = false;

            // Only the first visit link decides whether the line is formatted as deleted.
            if ((medicationSig.RelVisitMedicationMedicationSIG != null) && (medicationSig.RelVisitMedicationMedicationSIG.Count > 0))
            {
                isDeleted = (medicationSig.RelVisitMedicationMedicationSIG)[0].IsDelete;
            }

            // Only the first patient link supplies the notes and the active state.
            if ((medicationSig.RelPatientMedicationMedicationSIG != null) && (medicationSig.RelPatientMedicationMedicationSIG.Count > 0))
            {
                RelPatientMedication patientMedication = medicationSig.RelPatientMedicationMedicationSIG[0];
                notes = patientMedication.Notes;
                hasPatientMedication = true;
                // The active state is evaluated against the current time, so the same data can
                // render differently on different days.
                active = patientMedication.IsActiveDrug(DateTime.Now);
            }

            // Active is written only when a patient link exists. MaintenanceDrug below is always
            // written.
            if (hasPatientMedication)
            {
                FormatElement(FieldNames.Active.ToString(), active.ToString());
            }

            FormatElement(FieldNames.MaintenanceDrug.ToString(), medicationSig.IsMaintenanceDrug.ToString());

            // Target symptom and how-discussed come from the consent XML. Each element is written
            // only if its node exists, using its inner XML as is.
            if (!medicationSig.IsDBNullValue("MedicationConsentInfo"))
            {
                XmlDocument doc = medicationSig.MedicationConsentInfo.Document;
                if (doc != null)
                {
                    XmlNode element = doc.SelectSingleNode("MedicationConsentData/Symptom");
                    if (element != null)
                    {
                        FormatElement(FieldNames.TargetSymptom.ToString(), element.InnerXml);
                    }

                    element = doc.SelectSingleNode("MedicationConsentData/HowDiscussed");
                    if (element!= null)
                    {
                        FormatElement(FieldNames.HowDiscussed.ToString(), element.InnerXml);
                    }
                }
            }
            #endregion
            FormatMedication(medicationSig, isDeleted, notes);
        }
        #endregion

        #region Business Logic: Format methods
        /// <summary>
        /// Format using the medication sig information.
        /// </summary>
        /// <param name="medSIG">Medication SIG object to format.</param>
        /// <param name="isDeleted">fields associated with this item are marked *Deleted if this item is deleted - sets default property IsDelete on element</param>
        /// <param name="notes">for display with output line</param>
        private void FormatMedication(MedicationSIG medSIG, bool isDeleted, string notes)
        {
            //Sort the sig details by display order
            //primary properties to return MedicationFullName (fullTextSIG) and MedicationShortName(descriptive drug name)

            StringBuilder shortSummary = new StringBuilder("");
            StringBuilder longSummary = new StringBuilder("");
            ArrayList lineSummary = new ArrayList();
            ArrayList shortSummaries = new ArrayList();
            ArrayList longSummaries = new ArrayList();
            // These are sentinels for the earliest start and latest stop across all details. A
            // date is written only if some detail moved its sentinel. For example, starts of 3/1
            // and 2/15 give StartDate 2/15.
            DateTime startDate = System.DateTime.MaxValue;
            DateTime stopDate = System.DateTime.MinValue;

            IEntityObjectList<SIGDetail> details = medSIG.SIGDetailMedicationSIG.GetSortedList("DisplayOrder", SortDirection.Ascending);

            // Takes the fallback path when there are no sig details, or when there is no positive
            // FDB_MEDID but a nonzero FDB_RMID. Here the full SIG text goes only into
            // MedicationFullName and the name only into MedicationShortName, and at most one of
            // them is filled. No start or stop date is collected on this path.
            if ((details.Count == 0) ||
                ((medSIG.FDB_MEDID <= 0) && ((medSIG.FDB_RMIDNull != null) && (medSIG.FDB_RMID != 0))))
            {
                //no line details, just the discription and full SIG line
                if (this.IsNotEmptyString(medSIG.FullTextSIG))
                {
                    longSummary.Append(this.FormatWithDeleteAlways(medSIG.FullTextSIG, isDeleted));
                }
                else if (this.IsNotEmptyString(medSIG.Name))
                {
                    shortSummary.Append(this.FormatWithDeleteAlways(medSIG.Name, isDeleted));
                }
            }
            else
            {
                string betweenFields;
                string frequencyContext;
                foreach (SIGDetail det in details)
                {
                    betweenFields = " and ";
                    lineSummary.Add(det.MedicationSIG.Name);
                    frequencyContext = det.DosageQuantity + " " + det.DosageUnit;
                    frequencyContext = frequencyContext.Trim();
                    if (IsNotEmptyString(frequencyContext))
                    {
                        lineSummary.Add(frequencyContext);
                    }
                    // Route is added whenever the SIG has a non-empty route.
                    if (IsNotEmptyString(det.MedicationSIG.Route))
                    {
                        lineSummary.Add(det.MedicationSIG.Route.Trim());
                    }
                    if (IsNotEmptyString(det.Frequency))
                    {
                        lineSummary.Add(det.Frequency.Trim());
                    }
                    if (!det.IsDBNullValue("Duration"))
                    {
                        // A duration of 1 gives " for 1 day" and 3 gives " for 3 days". Zero or a
                        // negative value adds nothing.
                        if (det.Duration == 1)
                        {
                            lineSummary.Add(" for " + det.Duration.ToString() + " day");
                        }
                        else if (det.Duration > 0)
                        {
                            lineSummary.Add(" for " + det.Duration.ToString() + " days");
                        }
                        // When a positive duration was added, the separator is cleared. The
                        // duration text already starts with " for ", so it reads as part of the
                        // frequency. Notes, or any long-only field, switch the separator back to "
                        // and ".
                        if (det.Duration > 0)
                        {
                            betweenFields = "";
                        }
                    }
                    if (notes != null && notes.Length > 0)
                    {
                        betweenFields = " and ";
                        lineSummary.Add(notes);
                        // Notes are added for the short summary and then removed at once, so they
                        // are not placed mid-line in the long summary. They are appended again
                        // near the end of the long line.
                        shortSummaries.Add(this.FormatWithDeleteAlways(CommaSeparatedList(lineSummary, " and "), isDeleted));
                        lineSummary.Remove(notes);
                    }
                    else
                    {
                        shortSummaries.Add(this.FormatWithDeleteAlways(CommaSeparatedList(lineSummary, betweenFields), isDeleted));
                    }
                    // This count is taken after the short summary is built. If any long-only field
                    // is added below, the count grows and the separator is reset to " and " before
                    // the long summary is joined.
                    int lineSummaryCount = lineSummary.Count;
                    if (!det.MedicationSIG.IsDBNullValue("RefillQuantity") && det.MedicationSIG.RefillQuantity > 0)
                    {
                        // A refill quantity of 1 gives "1 refill" and 2 gives "2 refills". A null
                        // or zero quantity adds nothing.
                        if (det.MedicationSIG.RefillQuantity > 1)
                        {
                            lineSummary.Add(det.MedicationSIG.RefillQuantity.ToString() + " refills");
                        }
                        else
                        {
                            lineSummary.Add(det.MedicationSIG.RefillQuantity.ToString() + " refill");
                        }
                    }

                    if (IsNotEmptyString(det.Quantity))
                    {
                        lineSummary.Add("for a total of " + det.Quantity);
                    }

                    if (!det.IsDBNullValue("ItemStartDate"))
                    {
                        if (det.ItemStartDate < startDate)
                        {
                            startDate = det.ItemStartDate;
                        }
                        // Each detail's own dates appear in its long line. Separately, the overall
                        // range feeds StartDate and StopDate.
                        lineSummary.Add("start on " + det.ItemStartDate.ToString(this.dateFormatMdy));
                    }

                    if (!det.IsDBNullValue("ItemStopDate"))
                    {
                        if (det.ItemStopDate > stopDate)
                        {
                            stopDate = det.ItemStopDate;
                        }
                        lineSummary.Add("end on " + det.ItemStopDate.ToString(this.dateFormatMdy));
                    }
                    if (IsNotEmptyString(det.SIGComment))
                    {
                        lineSummary.Add(det.SIGComment);
                    }
                    if( det.MedicationSIG.DiscontinueReasonUid != Guid.Empty)
                    {
                        // A nonempty discontinue reason uid is what adds the discontinue reason's
                        // name to the line.
                        lineSummary.Add("discontinued because:  " + det.MedicationSIG.DiscontinueReason.Name);
                    }
                    if (det.MedicationSIG.IsMaintenanceDrug)
                    {
                        lineSummary.Add("maintenance drug");
                    }
                    if (det.MedicationSIG.IsAdministered)
                    {
                        lineSummary.Add("administered");
                    }
                    if (notes != null && notes.Length > 0)
                    {
                        lineSummary.Add(notes);
                    }
                    if (lineSummary.Count > lineSummaryCount)
                    {
                        betweenFields = " and ";
                    }
                    longSummaries.Add(this.FormatWithDeleteAlways(CommaSeparatedList(lineSummary, betweenFields), isDeleted));
                    lineSummary.Clear();
                }
                // Per-detail summaries are joined with semicolons, in ascending DisplayOrder.
                shortSummary.Append(SemicolonSeparatedList(shortSummaries));
                longSummary.Append(SemicolonSeparatedList(longSummaries));
                if (medSIG.RelMedicationDiagnosisMedicationSIG != null && medSIG.RelMedicationDiagnosisMedicationSIG.Count > 0)
                {
                    ArrayList diagnosisList = new ArrayList();
                    for (int count = 0; count < medSIG.RelMedicationDiagnosisMedicationSIG.Count; ++count)
                    {
                        IDiagnosis theDiagnosis = medSIG.RelMedicationDiagnosisMedicationSIG[count].Diagnosis;
                        diagnosisList.Add(theDiagnosis.Code9 + " " + theDiagnosis.CodeDescription);
                    }
                    // Each diagnosis is rendered as its Code9 and description, and the diagnoses
                    // are joined with " and " after the summary lines.
                    longSummary.Append(this.FormatWithDeleteAlways(".  Prescription associated to " + CommaSeparatedList(diagnosisList, " and ") + ".  ", isDeleted));
                }
                // A non-empty long summary always ends with ".  ", even after the diagnosis text.
                if (longSummary.Length > 0)
                {
                    longSummary.Append((".  "));
                }
            }

            if (startDate < DateTime.MaxValue)
            {
                FormatDateNode(FieldNames.StartDate.ToString(), startDate);
            }
            if (stopDate > DateTime.MinValue)
            {
                FormatDateNode(FieldNames.StopDate.ToString(), stopDate);
            }

            FormatElement(FieldNames.MedicationFullName.ToString(), longSummary.ToString());
            FormatElement(FieldNames.MedicationShortName.ToString(), shortSummary.ToString());
            if (drugClassID != null)
            {
                FormatElement(FieldNames.MedicationClass.ToString(), drugClassID);
            }
            // The pharmacy is written only when both the uid is set and the Pharmacy object
            // resolves.
            if (medSIG.PharmacyUid != Guid.Empty &&  medSIG.Pharmacy != null)
            {
                FormatElement(FieldNames.Pharmacy.ToString(), medSIG.Pharmacy.Name);
            }
        }

        #endregion
        #region Member Stores

        private MedicationSIG medicationSig;
        private string drugClassID;

        #endregion
    }
    #endregion
}

/*
 * Turns one patient case into XML: basic case fields, a summary of its stored modules, formatted
 * sections for four of those modules, and a numbered list of its education forms. Load calls
 * LoadData, which fills the patientCase, caseModules, eduForms and strickenVisitUids fields and
 * returns false if no case is found. It then calls FormatElements, which reads those fields and
 * writes through the inherited writer. Save returns the text produced since InitializeOutput, so
 * it is meaningful only after a Load that set the writer. Navigate works separately: it maps a
 * patient or visit uid to the case uids this source can load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Xml;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using System.Reflection;
using cyviRix.FrameworkBO.Util.ChartAccess;


namespace FrameworkBO.Util.DataFormatters
{
    internal class PregnancyCaseContentSource : ContentSourceBase
    {

        #region Enum - FieldNames

        /// <summary>
        /// Each member's ToString() is written as an XML element name, so renaming a member changes
        /// the generated document.
        /// </summary>
        public enum FieldNames
        {
            CaseNumber,
            CaseName,
            CaseStartDate,
            CaseEndDate,
            CaseAuthorizationCode,
            CaseTypeName,
            CasePhaseName,

            // CaseModule
            CaseModules,
            CaseModule,
            Table,
            Header,
            Column,
            Row,
            //DPNModule
            TextLine,
            List,
            Item,
            //Case EDU Forms
            CaseEduForms,
            CaseEduForm,
            Notes,
            // Flow Sheet
            FlowSheet,
            // Estimated Delivery
            EstimatedDelivery,
            // Case Module Initial PE Question
            CaseModuleInitialPE,
            //Other Info
            OtherInfo,
            // Result Tracking
            ResultTracking
        }

        #endregion

        #region Data members

        /// <summary>
        /// The case being formatted, set by LoadData; every formatting method assumes it is
        /// non-null.
        /// </summary>
        private PatientCase patientCase;
        /// <summary>
        /// Module rows for the case; each carries its form state as an XML string in ModuleData.
        /// </summary>
        private IEntityObjectList<PatientCaseModuleData> caseModules;
        /// <summary>
        /// Education forms attached to the case, listed in the CaseEduForms element.
        /// </summary>
        private IEntityObjectList<ViewPatientCaseCSEduForm> eduForms;
        /// <summary>
        /// Visits whose rows are left out of the flow sheet table; filled only on the
        /// stored-procedure path of LoadData, with duplicates ignored.
        /// </summary>
        private List<Guid> strickenVisitUids = new List<Guid>();

        /// <summary>
        /// Control name to the display title used in the estimated-delivery list.
        /// </summary>
        private Dictionary<string, string> EDDNames = new Dictionary<string, string>();
        /// <summary>
        /// Control name to its output slot; slots 0 to 44 fix the order in which estimated-delivery
        /// lines are written.
        /// </summary>
        private Dictionary<string, int> EDDOrder = new Dictionary<string, int>();
        /// <summary>
        /// Control names that never contribute a value: a name that also has a slot is written as a
        /// bare title, and any other is dropped.
        /// </summary>
        private List<string> EDDSkips = new List<string>();
        /// <summary>
        /// Slot number to finished line for the estimated-delivery section; cleared at the start of
        /// each FormatEDDStyle call.
        /// </summary>
        private Dictionary<int, string> EDDOutput = new Dictionary<int, string>();

        #endregion

        #region Constructors



        public PregnancyCaseContentSource()
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Loads data for this content source, including datafile.
        /// </summary>
        /// <param name="inCaseUid">Identifies the patient case.</param>
        /// <param name="data">Not implemented.</param>
        /// <param name="fieldParameters">Not implemented.</param>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext objectContext,
                                  string fieldsRequestedDocument, Guid inCaseUid, string data,
                                  string fieldParameters)
        {
            // Uses the caller's writer without InitializeOutput or a wrapping element, so this
            // overload appends to output that the caller owns.
            writer = inWriter;
            Prefix = prefix;
            // Nothing is written when the case cannot be loaded.
            if (LoadData(objectContext, inCaseUid, fieldsRequestedDocument) == true)
            {
                FormatElements();
            }
        }


        /// <summary>
        /// Loads data for this content source, including datafile.
        /// </summary>
        /// <param name="inCaseUid">Identifies the patient case.</param>
        /// <param name="data">Not implemented.</param>
        /// <param name="fieldParameters">Not implemented.</param>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid inCaseUid, string data, string fieldParameters)
        {
            // Checked before InitializeOutput, so a failed load leaves the writer untouched, and
            // Save then returns "" only if no writer existed before.
            if (LoadData(context, inCaseUid, fieldsRequestedDocument) == false)
            {
                return;
            }
            // Starts a fresh output and wraps everything in one PatientPregnancyCase element that
            // carries the case uid, which makes the result a standalone document.
            InitializeOutput();
            writer.WriteStartElement("PatientPregnancyCase");
            writer.WriteAttributeString("PatientCaseUid", inCaseUid.ToString());
            FormatElements();
            writer.WriteEndElement();
        }


        public override string Save()
        {
            if (writer == null)
            {
                // With no writer there is nothing to finish, because no Load has produced output.
                return "";
            }
            return TerminateOutput();
        }

        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            // Only two root kinds resolve to cases: Patient and Visit. Any other root yields null.
            PatientCaseFactory pcFactory = null;

            if (fromRootObject == "Patient")
            {
                List<Guid> pcUids = new List<Guid>();
                pcFactory = new PatientCaseFactory(context);

                // The {0} placeholder is bound to fromUid by Find below, and the fixed case type
                // uid limits the results to one case type.
                string query = "PatientUid = {0} AND CaseTypeUid = '5BDC8794-20CB-4253-96AF-0907E73B9185'";
                if (querySpecification.Length > 0)
                {
                    // An extra qualifier is ANDed onto the base filter, so it can only narrow the
                    // result. An empty specification leaves the base filter as is.
                    query = query + " AND " + querySpecification;
                }

                IEntityObjectList<PatientCase> retList = pcFactory.Find(query, fromUid);
                foreach (PatientCase patientCase in retList)
                {
                    pcUids.Add(patientCase.PatientCaseUid);
                }
                // Returns an empty list, not null, when the patient has no matching cases.
                return pcUids;
            }

            if (fromRootObject == "Visit")
            {
                List<Guid> pcUids = new List<Guid>();

                VisitFactory visitFactory = new VisitFactory(context);
                PatientCaseFactory patientCaseFactory = new PatientCaseFactory(context);

                Visit visit = visitFactory.FindObject(fromUid);
                // A visit not linked to any case yields null rather than an empty list.
                if (visit.PatientCaseUid != Guid.Empty)
                {
                    PatientCase patientCase = patientCaseFactory.FindObject(visit.PatientCaseUid);
                    // The linked case is returned only if it exists and is of the OB case type;
                    // otherwise the result is null.
                    if (patientCase != null && patientCase.CaseTypeUid == SystemGuid.OBCaseTypeUid)
                    {
                        pcUids.Add(visit.PatientCaseUid);
                        return pcUids;
                    }
                    return null;
                }
                return null;
            }

            return null;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Returns false for an empty uid or a case that cannot be found. On success patientCase is
        /// set, and caseModules and eduForms are set as well. Two strategies are used, chosen by
        /// the inherited UseContextObjects flag.
        /// </summary>
        protected bool LoadData(ObjectContext context, Guid inCaseUid, string fields)
        {
            // An empty uid cannot name a case, so nothing is queried.
            if (inCaseUid == Guid.Empty)
            {
                return false;
            }

            // Context path: the case and its modules are taken from objects already held in the
            // context. Stricken visits are not loaded here, so no flow sheet rows are skipped on
            // this path.
            if (UseContextObjects)
            {
                FetchSpecification fs;

                fs = new FetchSpecification(typeof(PatientCase));
                fs.Qualifier = Qualifier.Format("PatientCaseUid={0}", inCaseUid);
                patientCase = context.GetLocalObject<PatientCase>(fs);
                if (patientCase == null)
                {
                    return false;
                }

                fs = new FetchSpecification(typeof(IEntityObjectList<PatientCaseModuleData>));
                fs.Qualifier = Qualifier.Format("PatientCaseUid={0}", patientCase.PatientCaseUid);
                caseModules = (IEntityObjectList<PatientCaseModuleData>)context.GetLocalObjects(fs);

                fs = new FetchSpecification(typeof(ViewPatientCaseCSEduForm));
                fs.Qualifier = Qualifier.Format("PatientCaseUid={0}", patientCase.PatientCaseUid);
                // No link to eduforms to consider, thus LoadMode is Forced 
                eduForms = (IEntityObjectList<ViewPatientCaseCSEduForm>)context.GetObjects(fs, false, GetObjectsRules.Forced);
                return true;
            }

            PatientCaseFactory factory = new PatientCaseFactory(context);
            // Database path: a stored procedure loads the case by uid, and only the first returned
            // row is used.
            IEntityObjectList<PatientCase> patientCaseList = factory.FetchEntityList("LoadPatientCaseCSCase",
                      "@PatientCaseUid", inCaseUid.ToString());
            if (patientCaseList.Count > 0)
            {
                patientCase = patientCaseList[0];
            }
            else
            {
                return false;
            }

            // Modules come through the case's relation as a read-only list, not through a separate
            // query.
            caseModules = patientCase.PatientCaseModuleDataPatientCase.GetReadOnlyList();

            FetchSpecification fs2 = new FetchSpecification(typeof(ViewPatientCaseCSEduForm));
            fs2.Qualifier = Qualifier.Format("PatientCaseUid={0}",
                                             patientCase.PatientCaseUid);
            eduForms = (IEntityObjectList<ViewPatientCaseCSEduForm>)context.GetObjects(fs2, false, GetObjectsRules.Forced);

            DataSet dsStrickenVisitUids = null;
            // Stricken visits are looked up per patient, not per case, so any stricken visit of
            // the patient can suppress a flow sheet row.
            dsStrickenVisitUids = context.DbDataStore.FetchDataSet(
                "LoadPatientCaseCSStrickenVisitUids", "@PatientUid", patientCase.PatientUid.ToString());
            // The result is used only when it holds exactly one table; otherwise no visit is
            // treated as stricken.
            if (dsStrickenVisitUids != null && dsStrickenVisitUids.Tables != null && dsStrickenVisitUids.Tables.Count == 1)
            {
                foreach (DataRow row in dsStrickenVisitUids.Tables[0].Rows)
                {
                    // The first column of each row is read as the visit uid.
                    Guid strickenVisitUid = (Guid)row.ItemArray[0];
                    if (!strickenVisitUids.Contains(strickenVisitUid))
                    {
                        strickenVisitUids.Add(strickenVisitUid);
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// Writes in a fixed order: case fields, then module summary and module sections, then
        /// education forms. Null module or form lists are skipped instead of failing.
        /// </summary>
        protected void FormatElements()
        {
            GetCaseInfo();

            if (caseModules != null)
            {
                GetPatientCaseModuleData(caseModules);
            }

            if (eduForms != null)
            {
                GetPatientCaseEduFormsData(eduForms);
            }
        }


        #endregion

        #region Private methods

        private void GetCaseInfo()
        {
            // The case number is written only when CaseNumNull is non-null, so a missing number
            // leaves out the element instead of writing a blank.
            if (patientCase.CaseNumNull != null)
            {
                FormatElement(FieldNames.CaseNumber.ToString(), patientCase.CaseNum.ToString());
            }
            FormatElement(FieldNames.CaseName.ToString(), patientCase.Name);

            // Both dates are cast straight to DateTime and written unconditionally.
            FormatDateNode(FieldNames.CaseStartDate.ToString(), (DateTime)patientCase.StartDate);
            FormatDateNode(FieldNames.CaseEndDate.ToString(), (DateTime)patientCase.EndDate);
            FormatElement(FieldNames.CaseAuthorizationCode.ToString(), patientCase.AuthorizationCode);

            // Type and phase names need both a non-empty uid and a resolved related object; if
            // either is missing, the element is left out.
            if (patientCase.CaseTypeUid != Guid.Empty && patientCase.CaseType != null)
            {
                FormatElement(FieldNames.CaseTypeName.ToString(), patientCase.CaseType.Name);
            }

            if (patientCase.CaseTypePhaseUid != Guid.Empty && patientCase.CaseTypePhase != null)
            {
                FormatElement(FieldNames.CasePhaseName.ToString(), patientCase.CaseTypePhase.Name);
            }
        }


        /// <summary>
        /// Makes two passes over the modules. The first writes one CaseModules summary element. The
        /// second parses each module's XML and writes a formatted section for the four names it
        /// recognises. Modules with null or empty ModuleData are skipped in both passes.
        /// </summary>
        private void GetPatientCaseModuleData(IEntityObjectList<PatientCaseModuleData> modulesList)
        {
            // An empty list writes nothing at all, not even an empty CaseModules element.
            if (modulesList.Count < 1)
            {
                return;
            }

            writer.WriteStartElement(FieldNames.CaseModules.ToString());
            writer.WriteAttributeString("Type", "CaseModuleStructure");


            foreach (PatientCaseModuleData pcmData in modulesList)
            {
                if (pcmData.ModuleData == null || pcmData.ModuleData.Length == 0)
                    continue;

                // One summary entry per module with data; _fieldName holds the attribute name
                // under which the module name is written.
                writer.WriteStartElement(FieldNames.CaseModule.ToString());
                writer.WriteAttributeString("ChangeDate", pcmData.LastModifiedDate.ToShortDateString());
                writer.WriteAttributeString(_fieldName, pcmData.Name);
                writer.WriteAttributeString("ModuleUid", pcmData.PatientCaseModuleDataUid.ToString());
                writer.WriteAttributeString("CaseName", pcmData.PatientCase.Name);
                writer.WriteAttributeString("CaseType", pcmData.PatientCase.CaseType != null ? pcmData.PatientCase.CaseType.Name : "");
                // A case whose EndDate is a database null is reported as Open; any stored end date
                // makes it Closed.
                if (pcmData.PatientCase.IsDBNullValue("EndDate"))
                {
                    writer.WriteAttributeString("CaseStatus", "Open");
                }
                else
                {
                    writer.WriteAttributeString("CaseStatus", "Closed");
                }
                writer.WriteEndElement();
            }
            // The summary element is closed before the per-module sections, so those sections are
            // its siblings rather than its children.
            writer.WriteEndElement();

            foreach (PatientCaseModuleData pcmData in modulesList)
            {
                if (pcmData.ModuleData == null || pcmData.ModuleData.Length == 0)
                    continue;

                XmlDocument xmldoc = new XmlDocument();
                // ModuleData must be well-formed XML; LoadXml throws otherwise.
                xmldoc.LoadXml(pcmData.ModuleData);

                // Module names are matched exactly, including case and spaces. A module with any
                // other name is parsed but adds nothing to the output.
                if (pcmData.Name == "Other Info")
                {
                    writer.WriteStartElement(FieldNames.OtherInfo.ToString());
                    FormatOtherInfoStyle(xmldoc);
                    writer.WriteEndElement();
                    continue;
                }

                if (pcmData.Name == "Estimated Delivery Date")
                {
                    writer.WriteStartElement(FieldNames.EstimatedDelivery.ToString());
                    // Tells the consumer to lay out the Collection items written by FormatEDDStyle
                    // two per row.
                    writer.WriteAttributeString("ColumnCount", "2");
                    FormatEDDStyle(xmldoc);
                    writer.WriteEndElement();
                    continue;
                }

                if (pcmData.Name == "Result Tracking")
                {
                    writer.WriteStartElement(FieldNames.ResultTracking.ToString());
                    FormatResultTrackingStyle(xmldoc);
                    writer.WriteEndElement();
                    continue;
                }

                if (pcmData.Name == "Flow Sheet")
                {
                    writer.WriteStartElement(FieldNames.FlowSheet.ToString());
                    FormatFlowSheetStyle(xmldoc);
                    writer.WriteEndElement();
                    continue;
                }
            }
        }

        /// <summary>
        /// Writes one CaseEduForms element holding a change date, a new random ModuleUid and the
        /// forms as both a line-separated and a semicolon-separated list.
        /// </summary>
        private void GetPatientCaseEduFormsData(IEntityObjectList<ViewPatientCaseCSEduForm> eduForms)
        {
            // No forms means no element at all.
            if (eduForms.Count == 0)
            {
                return;
            }

            List<string> formList = new List<string>();
            writer.WriteStartElement(FieldNames.CaseEduForms.ToString());

            // Starting from the current time and keeping the smaller date makes this the earliest
            // LastModifiedDate. For example, with one form changed yesterday and one last week,
            // the date from last week is written.
            DateTime lastChanged = DateTime.Now;
            foreach (ViewPatientCaseCSEduForm eduForm in eduForms)
            {
                if (lastChanged.CompareTo(eduForm.LastModifiedDate) > 0)
                {
                    lastChanged = eduForm.LastModifiedDate;
                }
            }

            writer.WriteAttributeString("ChangeDate", lastChanged.ToShortDateString());
            // A new Guid is made on every call, so this uid differs between runs for the same
            // case.
            writer.WriteAttributeString("ModuleUid", Guid.NewGuid().ToString());
            writer.WriteAttributeString("Type", "List");

            // The list
            int formCount = 1;
            StringBuilder formBuilder = new StringBuilder();

            ArrayList thelist = new ArrayList();
            foreach (ViewPatientCaseCSEduForm eduForm in eduForms)
            {
                // The builder is reset for each form, so entries never run into each other.
                formBuilder.Length = 0;
                // Entries are numbered from 1 in list order and end with a space. For example, a
                // form named Diet with notes "Walk daily" becomes "1: Diet Walk daily ", and a
                // form with no notes becomes "2: Name ".
                formBuilder.Append(formCount.ToString() + ": " + eduForm.Name + " ");
                if (!string.IsNullOrEmpty(eduForm.Notes))
                {
                    formBuilder.Append(eduForm.Notes + " ");
                }
                thelist.Add(formBuilder.ToString());
                formCount++;
            }

            FormatElement("FormattedList", NewLineSeparatedList(thelist));
            FormatElement("FormattedText", SemicolonSeparatedList(thelist));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Places each named control's line in a numbered slot, then writes the slots in ascending
        /// order twice: once as a flat List of Item elements, and once as a Collection of
        /// CollectionItem elements.
        /// </summary>
        private void FormatEDDStyle(XmlDocument xmldoc)
        {
            // hard coded for now
            int maxCount = 90;

            XmlNodeList nodelist;
            nodelist = xmldoc.SelectNodes("//Control");
            if (nodelist != null)
            {
                XmlAttribute name;
                XmlAttribute value;
                XmlAttribute controlType;
                XmlAttribute label;

                // Fills the lookup tables on the first call only. EDDOutput is cleared here, so
                // lines from an earlier module cannot leak in.
                InitializeEDDNames();
                EDDOutput.Clear();

                foreach (XmlNode node in nodelist)
                {
                    name = node.Attributes[_fieldName];
                    if (name != null)
                    {
                        // A skipped name with a slot puts its bare title in that slot; the first
                        // occurrence wins. A skipped name without a slot, such as
                        // prmTextBoxGAEDDDate, adds nothing.
                        if (EDDSkips.Contains(name.Value))
                        {
                            if (EDDOrder.ContainsKey(name.Value) && !EDDOutput.ContainsKey(EDDOrder[name.Value]))
                            {
                                EDDOutput.Add(EDDOrder[name.Value], EDDNames[name.Value]);
                            }
                            continue;
                        }
                        // Controls whose names are not in EDDNames are ignored.
                        if (EDDNames.ContainsKey(name.Value))
                        {
                            int dataCount = maxCount;
                            if (EDDOrder.ContainsKey(name.Value))
                            {
                                dataCount = EDDOrder[name.Value];
                            }
                            else
                            {
                                // The first control without a slot puts a marker line in slot 88,
                                // which sorts after every fixed slot (0 to 44) and before the
                                // overflow slots at 90 and up. For example, one such control gets
                                // slot 90, maxCount becomes 91, and the output loops reach it.
                                if (maxCount == 90)
                                {
                                    EDDOutput.Add(88, "All Titles After This Not Found");
                                }
                                maxCount++;
                            }
                            // Five leading spaces indent value lines under the group box titles.
                            string dataLabel = "     " + EDDNames[name.Value];
                            controlType = node.Attributes["ControlType"];
                            value = node.Attributes["Value"];
                            label = node.Attributes["Label"];
                            if (controlType != null)
                            {
                                string isLabel;
                                // If a slot is already filled, later controls for that slot are
                                // ignored, so the first control in document order wins.
                                if (!EDDOutput.TryGetValue(dataCount, out isLabel))
                                {
                                    switch (controlType.Value)
                                    {
                                        case "PrmTextBox":
                                        case "PrmNote":
                                            // Text and note controls write the raw Value attribute
                                            // after the title.
                                            EDDOutput.Add(dataCount, dataLabel + ": " + value.Value);
                                            break;
                                        case "FindTextControl":
                                            // Find-text controls write only the indented title,
                                            // without their value.
                                            if (name.Value.Length > 0)
                                            {
                                                EDDOutput.Add(dataCount, dataLabel);
                                            }
                                            break;
                                        case "PrmRadioButton":
                                            // A Value of "true" or "false", in any letter case,
                                            // becomes Yes or No. Any other or missing value gives
                                            // an empty answer, and the line is still written.
                                            string boo = "";
                                            if (value != null)
                                            {
                                                if (value.Value.ToLower() == "true")
                                                {
                                                    boo = "Yes";
                                                }
                                                else if (value.Value.ToLower() == "false")
                                                {
                                                    boo = "No";
                                                }
                                            }
                                            EDDOutput.Add(dataCount, dataLabel + ": " + boo);
                                            break;
                                        case "PrmNumericUpDown":
                                        case "FindDateBox":
                                            EDDOutput.Add(dataCount, dataLabel + ": " + value.Value);
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                // A control without a ControlType is written only when it has a
                                // non-empty Label; the Value is still what appears after the
                                // title.
                                if (label != null && label.Value.Length > 0)
                                {
                                    EDDOutput.Add(dataCount, dataLabel + ": " + value.Value);
                                }
                            }
                        }
                    }
                }

                // With no lines collected, the section holds only the ColumnCount attribute
                // written by the caller.
                if (EDDOutput.Count > 0)
                {
                    writer.WriteStartElement(FieldNames.List.ToString());
                    // Slots are visited in ascending number, so output order follows EDDOrder and
                    // not the order of the controls in the XML.
                    for (int loop = 0; loop < maxCount; loop++)
                    {
                        string outValue;
                        if (EDDOutput.TryGetValue(loop, out outValue))
                        {
                            FormatElementNoPrefix(FieldNames.Item.ToString(), outValue);
                        }
                    }
                    writer.WriteEndElement();

                    writer.WriteStartElement("Collection");
                    for (int loop = 0; loop < maxCount; loop++)
                    {
                        string outValue;
                        if (EDDOutput.TryGetValue(loop, out outValue))
                        {
                            FormatElementNoPrefix("CollectionItem", outValue);
                        }
                        // Each pass handles two consecutive slots, and the for loop's own
                        // increment then moves to the next pair. So slots 0 and 1 are written,
                        // then 2 and 3, and so on, with every slot visited once.
                        loop++;
                        if (loop < maxCount)
                        {
                            if (EDDOutput.TryGetValue(loop, out outValue))
                            {
                                FormatElementNoPrefix("CollectionItem", outValue);
                            }
                        }
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// The tables live on the instance, so they are built once per object. The Count check
        /// stops a second call from calling Add with keys that already exist, which would throw.
        /// </summary>
        private void InitializeEDDNames()
        {
            if (EDDNames.Count > 0)
            {
                return;
            }

            EDDNames.Add("prmTextGADateOfCalc", "Date of Gestational Age Calculation");
            EDDNames.Add("prmNoteEDD", "Note");
            EDDNames.Add("findTextControlGABasis", "Basis for Computing GA");
            EDDNames.Add("findTextControlInitialPE", "Initial PE Date");
            EDDNames.Add("prmRadioButton18TO20LMP", "Base EDD on LMP");
            EDDNames.Add("prmTextBoxFinalEDD", "Final EDD");
            EDDNames.Add("prmNumericUpDownUS3Days", "Ultrasound 3 GA Days");
            EDDNames.Add("prmNumericUpDownUS3Weeks", "Ultrasound 3 GA Weeks");
            EDDNames.Add("prmNumericUpDownUS2Days", "Ultrasound 2 GA Days");
            EDDNames.Add("prmNumericUpDownUS2Weeks", "Ultrasound 2 GA Weeks");
            EDDNames.Add("prmNumericUpDownUS1Days", "Ultrasound 1 GA Days");
            EDDNames.Add("prmNumericUpDownUS1Weeks", "Ultrasound 1 GA Weeks");
            EDDNames.Add("findTextControlFinalInitials", "Final EDD Set By");
            EDDNames.Add("findDateBoxUS3EDD", "EDD Based on Ultrasound 3");
            EDDNames.Add("findDateBoxUS2EDD", "EDD Based on Ultrasound 2");
            EDDNames.Add("findDateBoxUS1EDD", "EDD Based on Ultrasound 1");
            EDDNames.Add("findDateBoxFUNDALEDD", "EDD Based on Fundal Height");
            EDDNames.Add("findDateBoxQUICKEDD", "EDD Based on Quickening");
            EDDNames.Add("prmRadioButtonUS3", "Base EDD on Ultrasound 3");
            EDDNames.Add("prmRadioButtonUS2", "Base EDD on Ultrasound 2");
            EDDNames.Add("prmRadioButtonFUNDAL", "Base EDD on Fundal Ht");
            EDDNames.Add("prmRadioButtonUS1", "Base EDD on Ultrasound 1");
            EDDNames.Add("prmRadioButtonQUICK", "Base EDD on Quickening");
            EDDNames.Add("findDateBoxUS3", "Date of Ultrasound 3");
            EDDNames.Add("findDateBoxUS2", "Date of Ultrasound 2");
            EDDNames.Add("findDateBoxUS1", "Date of Ultrasound 1");
            EDDNames.Add("findDateBoxFUNDAL", "Fundal Ht at Umbilical");
            EDDNames.Add("findDateBoxQUICK", "Quickening");
            EDDNames.Add("findTextControlInitialEDDInitials", "Initial EDD Set By");
            EDDNames.Add("prmRadioButtonUS", "Base EDD on Ultrasound");
            EDDNames.Add("prmRadioButtonIE", "Base EDD on Initial Exam");
            EDDNames.Add("prmRadioButtonLMP", "Base EDD on LMP");
            EDDNames.Add("findDateBoxUSEDD", "EDD Based on Initial Ultrasound");
            EDDNames.Add("findDateBoxIEEDD", "EDD Based on Initial Exam");
            EDDNames.Add("findDateBoxLMPEDD", "EDD Based on Initial LMP");
            EDDNames.Add("prmNumericUpDownUSDays", "Initial Ultrasound GA Days");
            EDDNames.Add("prmNumericUpDownUSWeeks", "Initial Ultrasound GA Weeks");
            EDDNames.Add("prmNumericUpDownIEDays", "Initial Exam GA Days");
            EDDNames.Add("prmNumericUpDownIEWeeks", "Initial Exam GA Weeks");
            EDDNames.Add("findDateBoxUltraSound", "Initial Ultrasound Date");
            EDDNames.Add("findDateBoxInitialExam", "Initial Exam Date");
            EDDNames.Add("findDateBoxLMP", "LMP Date");
            EDDNames.Add("prmTextBoxInitialEDD", "Initial EDD");
            EDDNames.Add("prmGroupBoxEDDUpdate", "18-20 Week Estimated Date of Delivery Update");
            EDDNames.Add("prmGroupBoxInitialEDD", "Initial Estimated Date of Delivery (EDD)");

            // Every EDDNames key has exactly one slot here, and the slots 0 to 44 are all
            // different.
            EDDOrder.Add("prmTextGADateOfCalc", 43);
            EDDOrder.Add("prmNoteEDD", 44);
            EDDOrder.Add("findTextControlGABasis", 42);
            EDDOrder.Add("findTextControlInitialPE", 41);
            EDDOrder.Add("prmRadioButton18TO20LMP", 33);
            EDDOrder.Add("prmTextBoxFinalEDD", 39);
            EDDOrder.Add("prmNumericUpDownUS3Days", 31);
            EDDOrder.Add("prmNumericUpDownUS3Weeks", 30);
            EDDOrder.Add("prmNumericUpDownUS2Days", 27);
            EDDOrder.Add("prmNumericUpDownUS2Weeks", 26);
            EDDOrder.Add("prmNumericUpDownUS1Days", 23);
            EDDOrder.Add("prmNumericUpDownUS1Weeks", 22);
            EDDOrder.Add("findTextControlFinalInitials", 40);
            EDDOrder.Add("findDateBoxUS3EDD", 32);
            EDDOrder.Add("findDateBoxUS2EDD", 28);
            EDDOrder.Add("findDateBoxUS1EDD", 24);
            EDDOrder.Add("findDateBoxFUNDALEDD", 20);
            EDDOrder.Add("findDateBoxQUICKEDD", 18);
            EDDOrder.Add("prmRadioButtonUS3", 38);
            EDDOrder.Add("prmRadioButtonUS2", 37);
            EDDOrder.Add("prmRadioButtonFUNDAL", 35);
            EDDOrder.Add("prmRadioButtonUS1", 36);
            EDDOrder.Add("prmRadioButtonQUICK", 34);
            EDDOrder.Add("findDateBoxUS3", 29);
            EDDOrder.Add("findDateBoxUS2", 25);
            EDDOrder.Add("findDateBoxUS1", 21);
            EDDOrder.Add("findDateBoxFUNDAL", 19);
            EDDOrder.Add("findDateBoxQUICK", 17);
            EDDOrder.Add("findTextControlInitialEDDInitials", 15);
            EDDOrder.Add("prmRadioButtonUS", 13);
            EDDOrder.Add("prmRadioButtonIE", 12);
            EDDOrder.Add("prmRadioButtonLMP", 11);
            EDDOrder.Add("findDateBoxUSEDD", 10);
            EDDOrder.Add("findDateBoxIEEDD", 6);
            EDDOrder.Add("findDateBoxLMPEDD", 2);
            EDDOrder.Add("prmNumericUpDownUSDays", 9);
            EDDOrder.Add("prmNumericUpDownUSWeeks", 8);
            EDDOrder.Add("prmNumericUpDownIEDays", 5);
            EDDOrder.Add("prmNumericUpDownIEWeeks", 4);
            EDDOrder.Add("findDateBoxUltraSound", 7);
            EDDOrder.Add("findDateBoxInitialExam", 3);
            EDDOrder.Add("findDateBoxLMP", 1);
            EDDOrder.Add("prmTextBoxInitialEDD", 14);
            EDDOrder.Add("prmGroupBoxEDDUpdate", 16);
            EDDOrder.Add("prmGroupBoxInitialEDD", 0);

            EDDSkips.Add("prmTextBoxGAEDDDate");

            // The two group boxes are both skipped and given slots, so they appear only as section
            // titles (slots 0 and 16).
            EDDSkips.Add("prmGroupBoxEDDUpdate");
            EDDSkips.Add("prmGroupBoxInitialEDD");
        }

        /// <summary>
        /// Writes one List with an Item for each control that has a Label attribute and a non-empty
        /// Value. The List is opened only when the first labelled control is found, so a module
        /// without one writes no List.
        /// </summary>
        private void FormatOtherInfoStyle(XmlDocument xmldoc)
        {
            XmlNodeList nodelist;
            nodelist = xmldoc.SelectNodes("//Control");
            if (nodelist != null)
            {
                XmlAttribute name;
                XmlAttribute value;
                XmlAttribute controlType;
                XmlAttribute label;
                bool first = true;
                foreach (XmlNode node in nodelist)
                {
                    name = node.Attributes[_fieldName];
                    controlType = node.Attributes["ControlType"];
                    value = node.Attributes["Value"];
                    label = node.Attributes["Label"];
                    if (label != null)
                    {
                        if (first)
                        {
                            writer.WriteStartElement(FieldNames.List.ToString());
                            first = false;
                        }
                        // A labelled control is expected to also carry a Value attribute.
                        if (value.Value.Length > 0)
                        {
                            if (label.Value.Length > 0)
                            {
                                // The text is "Label: Value" when the label has text, or just the
                                // value when it is empty.
                                FormatElementNoPrefix(FieldNames.Item.ToString(), label.Value + ": " + value.Value);
                            }
                            else
                            {
                                FormatElementNoPrefix(FieldNames.Item.ToString(), value.Value);
                            }
                        }
                    }
                }
                if (!first)
                {
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Builds a table with one row per visit from the Row nodes. Each visit's Col answers are
        /// placed under 18 fixed columns by matching their Question text. Visits in
        /// strickenVisitUids are left out.
        /// </summary>
        private void FormatFlowSheetStyle(XmlDocument xmldoc)
        {
            List<string[]> dataList = new List<string[]>();

            // Internal question keys. Their positions give the column index and match the 18-slot
            // data array and headerOutput entry for entry.
            List<string> headerNames = new List<string>();
            headerNames.Add("Date");
            headerNames.Add("GA");
            headerNames.Add("BP");
            headerNames.Add("Wt.");
            headerNames.Add("FH");
            headerNames.Add("Fetus #");
            headerNames.Add("Pres");
            headerNames.Add("FHR");
            headerNames.Add("(by Fetoscope)");
            headerNames.Add("FM");
            headerNames.Add("PTL");
            headerNames.Add("CE/Dil");
            headerNames.Add("CE/Eff");
            headerNames.Add("CE/St");
            headerNames.Add("US/Len");
            headerNames.Add("Ede");
            headerNames.Add("UA");
            headerNames.Add("Comment");

            // Display headers, in the same order as headerNames; a change to one list must be
            // mirrored in the other.
            List<string> headerOutput = new List<string>();
            headerOutput.Add("Visit Date");
            headerOutput.Add("GA");
            headerOutput.Add("BP");
            headerOutput.Add("Weight");
            headerOutput.Add("Fundal Height");
            headerOutput.Add("Fetus Number");
            headerOutput.Add("Presen- tation");
            headerOutput.Add("FHR");
            headerOutput.Add("Fetal Heart Tones");
            headerOutput.Add("FM");
            headerOutput.Add("PTL");
            headerOutput.Add("CE Dilation");
            headerOutput.Add("CE Efface");
            headerOutput.Add("CE Station");
            headerOutput.Add("US/Len");
            headerOutput.Add("Edema");
            headerOutput.Add("UA");
            headerOutput.Add("Comment");

            XmlNodeList rows;
            rows = xmldoc.SelectNodes("//Row");
            if (rows != null)
            {
                foreach (XmlNode visitrow in rows)
                {
                    XmlAttribute visitUid = visitrow.Attributes["VisitUid"];
                    // Rows without a VisitUid cannot be matched to a stricken visit, so they are
                    // always kept. A non-empty value must parse as a Guid, or the constructor
                    // throws.
                    if (visitUid != null && visitUid.Value.Length > 0)
                    {
                        Guid visitUidGuid = new Guid(visitUid.Value);
                        if (strickenVisitUids.Contains(visitUidGuid))
                        {
                            continue;
                        }
                    }

                    XmlNodeList values = visitrow.SelectNodes("Col");
                    string[] data = new string[18];
                    foreach (XmlNode value in values)
                    {
                        XmlAttribute question = value.Attributes["Question"];
                        XmlAttribute answer = value.Attributes["Answer"];
                        if (question != null && question.Value.Length > 0)
                        {
                            string key = question.Value;
                            // Two question spellings are mapped onto the header keys, "BP." to BP
                            // and "Visit Date" to Date, so older and newer module data fill the
                            // same columns.
                            if (key == "BP.")
                            {
                                key = "BP";
                            }
                            if (key == "Visit Date")
                            {
                                key = "Date";
                            }

                            // Questions that match no header are dropped. For example, Question
                            // "Wt." with Answer "150" stores "150" at index 3, under the Weight
                            // header.
                            int index = headerNames.IndexOf(key);
                            if (index >= 0)
                            {
                                if (answer != null && answer.Value.Length > 0)
                                {
                                    data[index] = answer.Value;
                                }
                                else
                                {
                                    // An empty answer still takes its slot as a single space, and
                                    // the loop below fills unanswered slots the same way, so every
                                    // row has 18 non-empty columns.
                                    data[index] = " ";
                                }
                            }
                        }
                    }
                    for (int loop = 0; loop < data.Length; loop++)
                    {
                        if (data[loop] == null)
                        {
                            data[loop] = " ";
                        }
                    }
                    dataList.Add(data);
                }
            }

            // The table is written only if at least one visit row remains after stricken visits
            // are removed.
            if (dataList.Count > 0)
            {
                writer.WriteStartElement(FieldNames.Table.ToString());
                {
                    List<string> header = new List<string>();

                    foreach (string headerItem in headerOutput)
                    {
                        header.Clear();
                        // The list is read as name/value attribute pairs: the header text under
                        // _fieldName, and a Width of 15 for every column.
                        header.Add(_fieldName);
                        header.Add(headerItem);
                        header.Add("Width");
                        header.Add("15");
                        FormatElementNoPrefix(FieldNames.Header.ToString(), "", header);
                    }

                    foreach (string[] row in dataList)
                    {
                        writer.WriteStartElement(FieldNames.Row.ToString());
                        for (int loop = 0; loop < row.Length; loop++)
                        {
                            FormatElementNoPrefix(FieldNames.Column.ToString(), row[loop]);
                        }
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Writes nothing, so the ResultTracking element written by the caller stays empty.
        /// </summary>
        private void FormatResultTrackingStyle(XmlDocument xmldoc)
        {

        }

        /// <summary>
        /// Looks up the control named findTextControlInitialPE and writes a CaseModuleInitialPE
        /// element only if that control has a non-empty Guid and a visit is found for it. The Date
        /// attribute is added only when the control's Value is non-empty.
        /// </summary>
        private void FormatCaseModuleInitialPE(XmlDocument xmldoc)
        {
            // Matches on the literal Name attribute, not on the _fieldName attribute used
            // elsewhere in this class.
            XmlNode pe = xmldoc.SelectSingleNode("descendant::" + "Control[@Name='" + "findTextControlInitialPE" + "']");
            if (pe == null)
            {
                return;
            }

            XmlAttribute guid = pe.Attributes["Guid"];
            XmlAttribute edd = pe.Attributes["Value"];

            if (guid == null || guid.Value.Equals(""))
            {
                return;
            }

            // Uses the inherited objectContext field, not a context passed in, so that field must
            // be set before this runs.
            VisitFactory visitfact = new VisitFactory(objectContext);
            IEntityObjectList<Visit> visits = visitfact.FetchEntityList("LoadPatientCaseInitialPE",
                                                                                 "@VisitUid", guid.Value);
            if (visits == null || visits.Count == 0)
            {
                return;
            }

            writer.WriteStartElement(FieldNames.CaseModuleInitialPE.ToString());
            if (edd != null && !edd.Value.Equals(""))
            {
                writer.WriteAttributeString("Date", edd.Value);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns "" when no control has the given Name, the label alone when the Value is missing
        /// or exactly "0", and otherwise label and value joined with no separator. For example,
        /// label "Weeks: " with value "12" gives "Weeks: 12".
        /// </summary>
        private string GetCaseModuleDataValue(XmlDocument xmldoc, string label, string key)
        {
            XmlNode node = xmldoc.SelectSingleNode("descendant::" + "Control[@Name='" + key + "']");
            if (node == null)
            {
                return "";
            }

            XmlAttribute value = node.Attributes["Value"];
            if (value == null || value.Value.Equals("0"))
            {
                return label;
            }

            return label + value.Value;
        }

        #endregion
    }
}

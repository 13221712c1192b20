/*
 * Writes a patient case's custom form data as XML. LoadData finds the case and its module data,
 * either from objects already in the context or through the stored query LoadCustomCaseCSCaseData,
 * after reading the form uid out of the field parameters. FormatElements then writes the modifier
 * name and date for each entry until it reaches the first one carrying module XML, and hands that
 * XML to FormatCustomFields. FormatCustomFields writes a header-and-row table followed by flat
 * named elements. Save returns empty text when no writer was set, otherwise the result of
 * TerminateOutput, and Navigate maps a patient or a visit to case uids.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;

namespace FrameworkBO.Util.DataFormatters
{
    /// <summary>
    /// This information object provides information on clinical document content
    /// to the Clinical Documents application.
    /// </summary>
    internal class CustomCaseContentSource : ContentSourceBase
    {
        /// <summary>
        /// Members are turned into element names with ToString, so renaming a member changes the
        /// emitted XML.
        /// </summary>
        public enum FieldNames { DocumentedByNames, DocumentationDate, CaseModuleDetail, Header, Column, Row };

        // uids and cataloged parameters
        string requestedFields;
        string fieldParameters;

        // external information objects
        PatientCase patientCase;
        /// <summary>
        /// Module data for the case and form; FormatElements formats the XML of only the first
        /// entry whose ModuleData is non-empty.
        /// </summary>
        IEntityObjectList<PatientCaseModuleData> patientCaseModuleDataList;
        /// <summary>
        /// Looked up by caseFormUid in the local context on both load paths; it may stay null
        /// without LoadData failing.
        /// </summary>
        ListFormLayout formLayout;
        /// <summary>
        /// Reset and set by ParseCaseFormUid on every LoadData, then used as CaseTypeModuleUid in
        /// the local query, as formLayoutUid in the stored query and as the layout key.
        /// </summary>
        Guid caseFormUid = Guid.Empty;
        #region Initialization
        public CustomCaseContentSource() { }

        /// <summary>
        /// Writes straight into the caller's writer with no wrapping element, and keeps any
        /// objectContext already set; nothing is written when LoadData returns false.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext objectContext, string fieldsRequestedDocument,
        Guid inVisitUid, string data, string inFieldParameters)
        {
            if (this.objectContext == null)
            {
                this.objectContext = objectContext;
            }
            this.writer = inWriter;
            this.requestedFields = fieldsRequestedDocument;
            this.fieldParameters = inFieldParameters;
            this.Prefix = prefix;

            if (LoadData(objectContext, inVisitUid, fieldsRequestedDocument, inFieldParameters))
            {
                FormatElements();
            }
        }

        /// <summary>
        /// Output is initialized only after LoadData succeeds, and everything is wrapped in one
        /// PatientCase element.
        /// </summary>
        public override void Load(ObjectContext context, string fieldsRequestedDocument,
            Guid inUid, string data, string inFieldParameters)
        {
            this.fieldParameters = inFieldParameters;

            if (LoadData(context, inUid, fieldsRequestedDocument, inFieldParameters))
            {
                InitializeOutput();
                writer.WriteStartElement("PatientCase");
                if (patientCase != null)
                    writer.WriteAttributeString("CaseUid", patientCase.PatientCaseUid.ToString());

                // The attribute is left out when the parameters carried no AssessmentFormUid.
                if (caseFormUid != Guid.Empty)
                    writer.WriteAttributeString("CaseFormUid", caseFormUid.ToString());

                FormatElements();
                writer.WriteEndElement();
            }
        }

        /// The output xml is binded to the writer as whole things are appended
        /// so a save just returns what is in the output writer.
        public override string Save()
        {
            if (this.writer == null) return "";

            return TerminateOutput();
        }
        #endregion Initialization

        #region Data Access
        /// <summary>
        /// For a Patient root every case with that PatientUid is returned; for a Visit root only
        /// the visit's own case is returned. Any other root, or no cases found, gives null rather
        /// than an empty list.
        /// </summary>
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid,
          string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            List<Guid> patientCaseUids = new List<Guid>();

            // Get PatientCaseUids for the patient or the visit
            if (fromRootObject == "Patient")
            {
                PatientCaseFactory factory = new PatientCaseFactory(context);
                string qualifier = "PatientUid = {0}";

                IEntityObjectList<PatientCase> cases = factory.Find(qualifier, fromUid);

                foreach (PatientCase patientCase in cases)
                    patientCaseUids.Add(patientCase.PatientCaseUid);
            }
            else if (fromRootObject == "Visit")
            {
                Visit visit = new VisitFactory(context).FindObject(fromUid);

                if (visit.PatientCaseUid != Guid.Empty)
                    patientCaseUids.Add(visit.PatientCaseUid);
            }

            if (patientCaseUids.Count > 0)
                return patientCaseUids;

            return null;
        }

        /// <summary>
        /// Returns false when the case or its module data is missing; a missing form layout does
        /// not fail the load. The form uid is parsed first, so both queries run with Guid.Empty
        /// when the parameters hold none.
        /// </summary>
        protected bool LoadData(ObjectContext context, Guid inUid, string fields, string fieldParameters)
        {
            ParseCaseFormUid(fieldParameters);
            if (UseContextObjects)
            {
                patientCase = context.GetLocalObject<PatientCase>(inUid);
                if (patientCase == null)
                    return false;

                FetchSpecification caseDataSpec = new FetchSpecification(typeof(PatientCaseModuleData));
                // Only module data whose CaseTypeModuleUid equals the parsed form uid is taken
                // from the context.
                caseDataSpec.Qualifier = Qualifier.Format("PatientCaseUid={0} AND CaseTypeModuleUid={1}", inUid, caseFormUid);
                patientCaseModuleDataList = context.GetLocalObjects<PatientCaseModuleData>(caseDataSpec);
                if (patientCaseModuleDataList == null || patientCaseModuleDataList.Count < 1)
                    return false;

                formLayout = context.GetLocalObject<ListFormLayout>(caseFormUid);
            }
            else
            {
                FetchSpecification objSpec = new FetchSpecification(typeof(PatientCase));
                objSpec.Qualifier = Qualifier.Format("PatientCaseUid={0}", inUid);
                patientCase = context.GetObject<PatientCase>(objSpec);
                if (patientCase == null)
                    return false;

                #region --- Custom Case's Assessment Query ---
                PatientCaseModuleDataFactory mdataFactory = new PatientCaseModuleDataFactory(context);

                // The stored query takes name and value pairs, and both uids are passed as
                // strings.
                patientCaseModuleDataList = mdataFactory.FetchEntityList("LoadCustomCaseCSCaseData",
                     new object[] {
                    "@patientCaseUid" , inUid.ToString(),
                    "@formLayoutUid", caseFormUid.ToString()
                     }
               );

                if (patientCaseModuleDataList == null || patientCaseModuleDataList.Count < 1)
                    return false;

                formLayout = context.GetLocalObject<ListFormLayout>(caseFormUid);
                #endregion
            }

            return true;
        }

        /// <summary>
        /// Entries before the first one with ModuleData still write their DocumentedBy and
        /// DocumentationDate elements. For a list [A with empty data, B with XML], this writes A's
        /// name and date, B's name and date, then B's custom fields, and stops.
        /// </summary>
        protected void FormatElements()
        {
            if (patientCaseModuleDataList != null)
            {
                foreach (PatientCaseModuleData mData in patientCaseModuleDataList)
                {
                    if (mData.LastModifiedByUid != Guid.Empty)
                    {
                        Person person = mData.Context.GetLocalObject<Person>(mData.LastModifiedByUid);
                        if (person != null)
                        {
                            FormatName("DocumentedBy", person);
                        }
                    }

                    // last modified
                    FormatDateNode(FieldNames.DocumentationDate.ToString(), mData.LastModifiedDate);
                    if (mData != null && mData.ModuleData != null && mData.ModuleData.Length > 0)
                    {
                        XmlDocument moduleXml = new XmlDocument();
                        // LoadXml throws on malformed module XML, and nothing here catches it.
                        moduleXml.LoadXml(mData.ModuleData);

                        FormatCustomFields(moduleXml);
                        return; // if more than one mdata - use the first one
                    }
                }
            }
        }

        /// <summary>
        /// Produces a CaseModuleDetail/Table holding Header elements and then one Row of Column
        /// elements per input Row. After the table come flat elements for each child of the first
        /// data element.
        /// </summary>
        private void FormatCustomFields(XmlDocument xmldoc)
        {
            // "//Row" matches Row elements at any depth; with none, nothing at all is written.
            XmlNodeList nodes = xmldoc.SelectNodes("//Row");
            if (nodes == null || nodes.Count < 1)
                return;

            XmlAttribute valIndex = null;
            XmlAttribute check = null;
            XmlAttribute cdt = null;

            writer.WriteStartElement(FieldNames.CaseModuleDetail.ToString());
            writer.WriteStartElement("Table");

            List<string> attributes = new List<string>();
            // The list holds name and value pairs; the first header is the fixed Visit column that
            // matches the VisitDate cell each row writes first.
            attributes.Add(_fieldName);
            attributes.Add("Visit");
            attributes.Add("Width");
            attributes.Add("90");
            FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);

            XmlNode node = nodes.Item(0);
            // The leading "//" searches the whole document, not just the first Row, so headers
            // come from the first data element anywhere.
            XmlNodeList childNodes = node.SelectNodes("//data");   // header

            if (childNodes != null && childNodes.Count > 0)
            {
                XmlNode firstChild = childNodes.Item(0);
                foreach (XmlNode childnode in firstChild.ChildNodes)
                {
                    cdt = childnode.Attributes["Label"];
                    check = childnode.Attributes["Checked"];
                    string name = childnode.Name;
                    // Only children with a Label get a header, and the Label replaces the element
                    // name only when it is non-empty and no Checked attribute exists. So <Pain
                    // Label="Pain score"/> gives "Pain score", while <Side Label="Left"
                    // Checked="Left"/> gives "Side".
                    if (cdt != null && name != null && name.Length >= 1)
                    {
                        if (cdt.Value.Length > 0 && check == null)
                        {
                            name = cdt.Value;
                        }
                        attributes.Clear();
                        attributes.Add(_fieldName);
                        attributes.Add(name);
                        attributes.Add("Width");
                        attributes.Add("90");
                        FormatElementNoPrefix(FieldNames.Header.ToString(), "", attributes);
                    }
                }
            }
            foreach (XmlNode itenmode in nodes)
            {
                writer.WriteStartElement(FieldNames.Row.ToString());

                // Every Row must carry a VisitDate attribute, because its Value is read without a
                // null check.
                XmlAttribute visitDate = itenmode.Attributes["VisitDate"];
                FormatElementNoPrefix(FieldNames.Column.ToString(), visitDate.Value);

                childNodes = itenmode.ChildNodes;
                if (childNodes != null && childNodes.Count >= 1)
                {
                    XmlNode firstChild = childNodes.Item(0);
                    // Rows whose first child is not "data" get no column cells.
                    if (firstChild.Name == "data")
                    {
                        foreach (XmlNode childnode in firstChild.ChildNodes)
                        {
                            valIndex = childnode.Attributes["Value"];
                            string name = childnode.Name;
                            check = childnode.Attributes["Checked"];
                            cdt = childnode.Attributes["Label"];
                            // Only children with a Value attribute produce a cell. A non-empty
                            // Value wins. An empty Value with Checked uses the Label if present,
                            // else Checked, else a space. For example, <Side Value=""
                            // Checked="Right" Label="Right side"/> gives "Right side".
                            if (valIndex != null && name != null && name.Length >= 1)
                            {
                                if (valIndex.Value.Length > 0)
                                {
                                    FormatElementNoPrefix(FieldNames.Column.ToString(), valIndex.Value);
                                }
                                else if (check != null)
                                {
                                    if (cdt == null || cdt.Value.Length < 1)
                                    {
                                        if (check.Value.Length > 0)
                                        {
                                            FormatElementNoPrefix(FieldNames.Column.ToString(), check.Value);
                                        }
                                        else
                                        {
                                            FormatElementNoPrefix(FieldNames.Column.ToString(), " ");
                                        }
                                    }
                                    else
                                    {
                                        FormatElementNoPrefix(FieldNames.Column.ToString(), cdt.Value);
                                    }
                                }
                                else
                                {
                                    FormatElementNoPrefix(FieldNames.Column.ToString(), " ");
                                }
                            }
                        }
                    }
                }
                // Closes the Row opened above.
                writer.WriteEndElement();
            }
            // These close Table and then CaseModuleDetail, in that order.
            writer.WriteEndElement();
            writer.WriteEndElement();

            // The same document-wide search as the header, so the flat elements describe the first
            // data element only.
            childNodes = node.SelectNodes("//data");
            XmlNode firstchild = childNodes.Item(0);

            // formLayout comes only from the local context lookup; when the layout is not loaded
            // there the prefix is empty.
            string prefixName = formLayout != null ? MakeValidXMLName(formLayout.Name) + "." : "";
            if (firstchild != null && firstchild.Name == "data")
            {
                foreach (XmlNode childnode in firstchild.ChildNodes)
                {
                    string name = childnode.Name;
                    XmlAttribute val = childnode.Attributes["Value"];
                    XmlAttribute findTableUid = childnode.Attributes["FindTableUid"];
                    XmlAttribute label = childnode.Attributes["Label"];
                    XmlAttribute checkedAttr = childnode.Attributes["Checked"];
                    // Elements carrying FindTableUid are written by name with their non-empty
                    // Value. For a non-empty Checked, <Side Checked="Right" Label="Right side"/>
                    // writes SideButtonValue="Right side" and then an element named Right with
                    // "true". Other elements are written by name when their Value is non-empty.
                    if (findTableUid != null)
                    {
                        if (name != null && name.Length > 0 && val != null && val.Value != null && val.Value.Length > 0)
                            FormatElement(name, val.Value);
                    }
                    else if (checkedAttr != null && checkedAttr.Value != null && checkedAttr.Value.Length > 0)
                    {
                        if (label != null && label.Value != null && label.Value.Length > 0 && name != null && name.Length > 0)
                        {
                            FormatElement(name + "ButtonValue", label.Value);
                        }
                        FormatElement(checkedAttr.Value, "true");
                    }
                    else if (name != null && name.Length > 0 && val != null && val.Value != null && val.Value.Length > 0)
                    {
                        FormatElement(name, val.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the uid by plain text search, not XML parsing. For
        /// "&lt;AssessmentFormUid&gt;X&lt;/AssessmentFormUid&gt;" the name is found at index 1.
        /// Adding 18 skips the 17-letter name and the "&gt;" to reach index 19, and the text up to
        /// the closing tag becomes the Guid. Text that is not a valid Guid makes the Guid
        /// constructor throw.
        /// </summary>
        private void ParseCaseFormUid(string parameters)
        {
            // Cleared first so parameters without the uid do not keep a value from an earlier
            // load.
            caseFormUid = Guid.Empty;
            if (parameters == null || parameters.Length < 1 || !parameters.Contains("AssessmentFormUid"))
                return;

            int start = parameters.IndexOf("AssessmentFormUid");
            if (start < 0)
                return;
            start = start + 18;
            int end = parameters.IndexOf("</AssessmentFormUid", start);
            if (end < 0 || end <= start)
                return;

            string strCaseFormUid = parameters.Substring(start, end - start);
            if (strCaseFormUid != null)
                caseFormUid = new Guid(strCaseFormUid);
        }
        #endregion Data Access
    }
}

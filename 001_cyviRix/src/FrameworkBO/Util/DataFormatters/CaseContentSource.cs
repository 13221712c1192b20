/*
 * Reads one patient case, its module data records and its education-form rows through an
 * ObjectContext, and writes them as XML elements through the inherited writer. Both Load overloads
 * call LoadData first and call FormatElements only when LoadData succeeds. FormatElements writes
 * the case fields, then a CaseModules block plus one CaseModuleDetail table per module, then a
 * CaseEduForms list. Save returns whatever output has been built. Navigate separately turns a
 * Patient or Visit uid into matching case uids. The loaded case, modules and forms are kept in
 * fields between LoadData and FormatElements, so LoadData must succeed before any formatting.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Text;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
    public class CaseContentSource : ContentSourceBase
    {
        /// <summary>
        /// Each member's ToString() is used as an output element name, so renaming a member changes
        /// the XML that is produced.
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
            CaseModules,
            CaseModule,
            Header,
            Column,
            Row,
            TextLine,
            CaseEduForms,
            CaseEduForm,
            Notes,
            CaseModuleDetail
        };

        /// <summary>
        /// Set by LoadData and read by GetCaseInfo. It is non-null whenever LoadData has returned
        /// true.
        /// </summary>
        PatientCase patientCase = null;
        /// <summary>
        /// May be null when the context returns a list of another type; FormatElements skips it in
        /// that case.
        /// </summary>
        IEntityObjectList<PatientCaseModuleData> caseModules = null;
        /// <summary>
        /// Filled the same way on both LoadData paths, and may also be null after the as-cast.
        /// </summary>
        IEntityObjectList<ViewPatientCaseCSEduForm> eduForms = null;

        public CaseContentSource()
        {
        }

        /// <summary>
        /// Writes into a writer the caller owns. It does not call InitializeOutput and writes no
        /// root element, so the caller must open the enclosing element and finish the output. The
        /// data and fieldParameters arguments are not read.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, Guid inCaseUid, string data, string fieldParameters)
        {
            writer = inWriter;
            Prefix = prefix;

            // Get the patient data
            if (objectContext == null)
                objectContext = context;

            if (LoadData(objectContext, inCaseUid, fieldsRequestedDocument))
            {
                // Format the data
                FormatElements();
            }
        }

        /// <summary>
        /// Starts its own output, but only after the data has loaded. When LoadData fails nothing
        /// is written, and the writer stays as it was, so Save may return "".
        /// </summary>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid inCaseUid, string data, string fieldParameters)
        {

            if (objectContext == null)
                objectContext = context;

            // Get the patient data
            if (LoadData(objectContext, inCaseUid, fieldsRequestedDocument))
            {

                // Initialize
                InitializeOutput();

                // Root node
                writer.WriteStartElement("PatientCase");
                // The attribute holds the requested uid as given, not the uid read back from the
                // loaded case.
                writer.WriteAttributeString("PatientCaseUid", inCaseUid.ToString());

                // Format the data
                FormatElements();

                // Cap off the element
                writer.WriteEndElement();
            }
        }

        public override string Save()
        {
            // A null writer means no output was ever started by either Load overload.
            if (writer == null)
                return "";

            return TerminateOutput();
        }

        /// <summary>
        /// For "Patient", returns every case of that patient that matches querySpecification. For
        /// "Visit", returns the visit's case, filtered by the query when one is given. Any other
        /// root name returns an empty list. querySpecification must be non-null because its Length
        /// is read.
        /// </summary>
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid, string querySpecification,
            cyviRix.FrameworkBO.Util.ChartAccess.RestrictedPatient restrictedPatientInfo)
        {
            List<Guid> uidList = new List<Guid>();

            if (objectContext == null)
                objectContext = context;

            if (fromRootObject == "Patient")
            {
                //Get the patient-case patient...
                PatientCaseFactory caseFact = new PatientCaseFactory(objectContext);
                
                // fromUid is passed to Find as the argument for {0}. For example, a query of
                // "EndDate IS NULL" makes "PatientUid = {0} AND EndDate IS NULL".
                string qual = "PatientUid = {0}";
                if (querySpecification.Length > 0)
                    qual += " AND " + querySpecification;

                IEntityObjectList<PatientCase> cases = caseFact.Find(qual, fromUid);

                foreach (PatientCase aCase in cases)
                {
                    uidList.Add(aCase.PatientCaseUid);
                }
            }
            else if (fromRootObject == "Visit")
            {
                VisitFactory visFact = new VisitFactory(objectContext);
                Visit aVisit = visFact.FindObject(fromUid);

                // A visit with no case yields an empty list.
                if (aVisit.PatientCaseUid != Guid.Empty)
                {
                    // With a query, the visit's case is looked up again only to test it against
                    // the filter. The result is that one uid or nothing.
                    if (querySpecification.Length > 0)
                    {
                        string qual = "PatientCaseUid = {0}";
                        qual += " AND " + querySpecification;

                        PatientCaseFactory caseFact = new PatientCaseFactory(objectContext);
                        IEntityObjectList<PatientCase> cases = caseFact.Find(qual, aVisit.PatientCaseUid);

                        if ((cases != null) && (cases.Count > 0))
                        {
                            foreach (PatientCase aCase in cases)
                            {
                                uidList.Add(aCase.PatientCaseUid);
                            }
                        }
                    }
                    else
                    {
                        // With no query, the uid is added without loading the case.
                        uidList.Add(aVisit.PatientCaseUid);
                    }
               }
            }

            return uidList;
        }

        /// <summary>
        /// Returns false for an empty uid or when the case is not found, and true otherwise, even
        /// if the module or form lists come back null. UseContextObjects selects objects already
        /// held in the context. Otherwise the case comes from the stored query
        /// "LoadPatientCaseCSCase" and the modules from the case's relationship list.
        /// </summary>
        protected bool LoadData(ObjectContext context, Guid inCaseUid, string fields)
        {
            if (inCaseUid == Guid.Empty)
                return false;

            if (objectContext == null)
                objectContext = context;

            if (UseContextObjects)
            {
                FetchSpecification fetchSpecification = new FetchSpecification(typeof(PatientCase));
                fetchSpecification.Qualifier = Qualifier.Format("PatientCaseUid={0}", inCaseUid);
                patientCase = objectContext.GetLocalObject<PatientCase>(fetchSpecification);
                if (patientCase == null)
                    return false;

                FetchSpecification caseModFetch = new FetchSpecification(typeof(PatientCaseModuleData));
                caseModFetch.Qualifier = Qualifier.Format("PatientCaseUid={0}", patientCase.PatientCaseUid);
                // The as-cast yields null if the returned list is not of this element type.
                caseModules = objectContext.GetLocalObjects(caseModFetch) as IEntityObjectList<PatientCaseModuleData>;

                FetchSpecification eduFormsFetch = new FetchSpecification(typeof(ViewPatientCaseCSEduForm));
                eduFormsFetch.Qualifier = Qualifier.Format("PatientCaseUid={0}", patientCase.PatientCaseUid);
                // ReadCache | Completes is also used on the other path, so edu forms are fetched
                // the same way whichever branch runs.
                eduForms = objectContext.GetObjects(eduFormsFetch,false,GetObjectsRules.ReadCache | GetObjectsRules.Completes) as IEntityObjectList<ViewPatientCaseCSEduForm>;
            }
            else
            {
                // The uid is passed as a string value for the "@PatientCaseUid" parameter.
                patientCase = objectContext.GetObject<PatientCase>("LoadPatientCaseCSCase",new object[] { "@PatientCaseUid", inCaseUid.ToString() });
                if (patientCase == null)
                    return false;

                caseModules = patientCase.PatientCaseModuleDataPatientCase.GetReadOnlyList();

                FetchSpecification eduFormsFetch = new FetchSpecification(typeof(ViewPatientCaseCSEduForm));
                eduFormsFetch.Qualifier = Qualifier.Format("PatientCaseUid={0}", patientCase.PatientCaseUid);
                eduForms = objectContext.GetObjects(eduFormsFetch, false, GetObjectsRules.ReadCache | GetObjectsRules.Completes) as IEntityObjectList<ViewPatientCaseCSEduForm>;
            }



            return true;
        }

        /// <summary>
        /// The order of these calls sets the element order in the output: case fields, then module
        /// blocks, then edu forms. It relies on LoadData having set patientCase.
        /// </summary>
        protected void FormatElements()
        {

            GetCaseInfo();

            if (caseModules != null)
                GetPatientCaseModuleData(caseModules);

            if (eduForms != null)
                GetPatientCaseEduFormsData(eduForms);
          }

        /// <summary>
        /// CaseNumber is written only when CaseNumNull is non-null. Type and phase names are
        /// written only when both the uid is set and the related object is found. Name and
        /// AuthorizationCode are always written.
        /// </summary>
        private void GetCaseInfo()
        {
            if (patientCase.CaseNumNull != null)
            {
                FormatElement(FieldNames.CaseNumber.ToString(), patientCase.CaseNum.ToString());
            }

            FormatElement(FieldNames.CaseName.ToString(), patientCase.Name);
            
            FormatDateNode(FieldNames.CaseStartDate.ToString(), (DateTime)patientCase.StartDate);

            FormatDateNode(FieldNames.CaseEndDate.ToString(), (DateTime)patientCase.EndDate);

            FormatElement(FieldNames.CaseAuthorizationCode.ToString(), patientCase.AuthorizationCode);

            if (patientCase.CaseTypeUid != Guid.Empty && patientCase.CaseType != null)
                FormatElement(FieldNames.CaseTypeName.ToString(), patientCase.CaseType.Name);

            if (patientCase.CaseTypePhaseUid != Guid.Empty && patientCase.CaseTypePhase != null)
                FormatElement(FieldNames.CasePhaseName.ToString(), patientCase.CaseTypePhase.Name);
        }

        /// <summary>
        /// Makes two passes. The first writes a single CaseModules element with one CaseModule per
        /// module that has data, each holding TextLine elements from its Control nodes. After that
        /// element is closed, the second pass parses each module again and writes its own
        /// CaseModuleDetail table as a sibling. Modules with null or empty ModuleData are skipped
        /// in both passes. An empty list writes nothing.
        /// </summary>
        private void GetPatientCaseModuleData(IEntityObjectList<PatientCaseModuleData> modulesList)
        {
            int count = modulesList.Count;
            if (count < 1)
                return;

            // Write this block of data
            writer.WriteStartElement(FieldNames.CaseModules.ToString());
            writer.WriteAttributeString("Type", "CaseModuleStructure");

            foreach (PatientCaseModuleData module in modulesList)
            {
                if (module.ModuleData != null && module.ModuleData.Length != 0)
                {
                    writer.WriteStartElement(FieldNames.CaseModule.ToString());
                    writer.WriteAttributeString("ChangeDate", module.LastModifiedDate.ToShortDateString());
                    writer.WriteAttributeString(_fieldName, module.Name);
                    writer.WriteAttributeString("ModuleUid", module.PatientCaseModuleDataUid.ToString());
                    writer.WriteAttributeString("CaseName", module.PatientCase.Name);
                    writer.WriteAttributeString("CaseType", module.PatientCase.CaseType != null ? module.PatientCase.CaseType.Name : "");
                    // The case counts as Open when EndDate is a database null and as Closed
                    // otherwise.
                    writer.WriteAttributeString("CaseStatus", module.PatientCase.IsDBNullValue("EndDate") ? "Open" : "Closed");

                    XmlDocument xmldoc = new XmlDocument();
                    // LoadXml throws XmlException for malformed ModuleData, which would stop the
                    // output partway through.
                    xmldoc.LoadXml(module.ModuleData);
                    FormatMiscellaneousStyle(xmldoc);

                    writer.WriteEndElement();
                }
            }

            // Cap off the block
            writer.WriteEndElement();

            foreach (PatientCaseModuleData module in modulesList)
            {
                if (module.ModuleData != null && module.ModuleData.Length != 0)
                {
                    XmlDocument xmldoc = new XmlDocument();
                    xmldoc.LoadXml(module.ModuleData);
                    FormatCustomFields(xmldoc);
                }
            }
        }

        /// <summary>
        /// For every Control element anywhere in the document, a missing, empty or "false" Value is
        /// skipped. "true" writes only the label. Any other value writes "Label: Value", or just
        /// Value when Label is empty. For example, Value="3" Label="Pain" gives the TextLine "Pain:
        /// 3". With no Label attribute at all, a non-true value writes nothing.
        /// </summary>
        private void FormatMiscellaneousStyle(XmlDocument xmldoc)
        {
            XmlNodeList nodes = xmldoc.SelectNodes("//Control");
            XmlAttribute theAttribute = null;
            XmlAttribute labelAttribute = null;

            if (nodes != null && nodes.Count > 0)
            {
                foreach (XmlNode theNode in nodes)
                {
                    theAttribute = theNode.Attributes["Value"];
                    labelAttribute = theNode.Attributes["Label"];

                    // The string comparisons are case-sensitive, so "False" is written as ordinary
                    // text.
                    if (theAttribute == null || theAttribute.Value.Length == 0 || theAttribute.Value == "false")
                        continue;
                    
                    if (theAttribute.Value == "true")
                    {
                        if (labelAttribute != null && labelAttribute.Value.Length > 0)
                            FormatElement(FieldNames.TextLine.ToString(), labelAttribute.Value);
                    }
                    else if (labelAttribute != null)
                        {
                            if (labelAttribute.Value.Length > 0)
                                FormatElement(FieldNames.TextLine.ToString(), labelAttribute.Value + ": " + theAttribute.Value);
                            else
                                FormatElement(FieldNames.TextLine.ToString(), theAttribute.Value);
                        }
                }
            }
        }


        /// <summary>
        /// Writes nothing for a FlowSheet module or when there are no Row nodes. Otherwise it
        /// writes CaseModuleDetail/Table, containing a Visit header, one Header per labelled
        /// column, and one Row per Row node holding Column cells.
        /// </summary>
        private void FormatCustomFields(XmlDocument xmldoc)
        {
            XmlNodeList nodes = xmldoc.SelectNodes("//CaseTypeModule");
            if (nodes != null && nodes.Count > 0)
            {
                // Only the first CaseTypeModule found decides whether the module is skipped.
                XmlAttribute nameAttribute = nodes[0].Attributes[_fieldName];
                if (nameAttribute != null)
                {
                    if (nameAttribute.Value == "FlowSheet")
                        return;
                }
            }

            XmlNodeList rows = xmldoc.SelectNodes("//Row");
            if (rows == null || rows.Count < 1)
                return;

            XmlAttribute theAttribute = null;
            XmlAttribute nameAttr = null;
            XmlAttribute checkAttr = null;
            List<string> atts = null;

            // Write this block of data
            writer.WriteStartElement(FieldNames.CaseModuleDetail.ToString());
            writer.WriteStartElement("Table");

            // write the header row
            atts = new List<string>();
            // atts is a flat list of name/value pairs: here the name attribute is "Visit" and
            // Width is "90".
            atts.Add(_fieldName);
            atts.Add("Visit");
            atts.Add("Width");
            atts.Add("90");

            FieldNames fieldName = FieldNames.Header;
            FormatElementNoPrefix(fieldName.ToString(), "", atts);

            XmlNode firstRow = rows.Item(0);
            // An XPath starting with "//" searches the whole document, not just firstRow. The
            // headers therefore come from the first data element in document order.
            XmlNodeList nodeList = firstRow.SelectNodes("//data");
            if (nodeList != null && nodeList.Count > 0)
            {
                XmlNode columns = nodeList.Item(0);
                foreach (XmlNode columnHeader in columns.ChildNodes)
                {
                    nameAttr = columnHeader.Attributes["Label"];
                    checkAttr = columnHeader.Attributes["Checked"];
                    string nodeName = columnHeader.Name;

                    // Children without a Label attribute get no header.
                    if (nameAttr == null || nodeName == null || nodeName.Length < 1)
                        continue;

                    // The header text is the Label, unless a Checked attribute is present or the
                    // Label is empty; then the element name is used. For example, <Ice Label="Ice
                    // pack" Checked="Y"/> gives "Ice".
                    if (nameAttr.Value.Length > 0 && checkAttr == null)
                        nodeName = nameAttr.Value;

                    atts.Clear();
                    atts.Add(_fieldName);
                    atts.Add(nodeName);
                    atts.Add("Width");
                    atts.Add("90");
                    fieldName = FieldNames.Header;
                    FormatElementNoPrefix(fieldName.ToString(), "", atts);
                }
            }


            foreach (XmlNode row in rows)
            {
                writer.WriteStartElement(FieldNames.Row.ToString());

                XmlAttribute dateAttr = row.Attributes["VisitDate"];
                fieldName = FieldNames.Column;
                // The first cell of every row is its VisitDate, which lines up with the "Visit"
                // header.
                FormatElementNoPrefix(fieldName.ToString(), dateAttr.Value);

                nodeList = row.ChildNodes;
                if (nodeList == null || nodeList.Count < 1)
                {
                    // The Row element is closed before continuing to the next row.
                    writer.WriteEndElement();
                    continue;
                }

                // Only the first child is examined. If it is not named "data", the row holds just
                // the date cell.
                XmlNode columns = nodeList.Item(0);
                if (columns.Name != "data")
                {
                    writer.WriteEndElement();
                    continue;
                }


                // Cell text is chosen in this order: a non-empty Value. Otherwise, if Checked is
                // present, the Label, or else the Checked value, or else " ". Otherwise " ". For
                // example, Value="" Checked="Y" with no Label gives "Y". Children without a Value
                // attribute produce no cell.
                foreach (XmlNode column in columns.ChildNodes)
                {
                    theAttribute = column.Attributes["Value"];
                    string nodeName = column.Name;
                    checkAttr = column.Attributes["Checked"];
                    nameAttr = column.Attributes["Label"];

                    if (theAttribute == null || nodeName == null || nodeName.Length < 1)
                        continue;

                    if (theAttribute.Value.Length > 0)
                    {
                        fieldName = FieldNames.Column;
                        FormatElementNoPrefix(fieldName.ToString(), theAttribute.Value);
                        continue;
                    }
                    else if (checkAttr != null)
                    {
                        if (nameAttr == null || nameAttr.Value.Length < 1) 
                        {
                            if (checkAttr.Value.Length > 0)
                            {
                                fieldName = FieldNames.Column;
                                FormatElementNoPrefix(fieldName.ToString(), checkAttr.Value);
                            }
                            else
                            {
                                fieldName = FieldNames.Column;
                                FormatElementNoPrefix(fieldName.ToString(), " ");
                            }
                        }
                        else
                        {
                            fieldName = FieldNames.Column;
                            FormatElementNoPrefix(fieldName.ToString(), nameAttr.Value);
                        }
                        continue;
                    }

                    // write blank cell
                    fieldName = FieldNames.Column;
                    FormatElementNoPrefix(fieldName.ToString(), " ");
                }
                writer.WriteEndElement();
            }

            // Cap off the block
            writer.WriteEndElement();
            writer.WriteEndElement();

        }

        /// <summary>
        /// Writes a CaseEduForms list whose ChangeDate is the earliest LastModifiedDate, followed
        /// by one numbered CaseEduForm line per form, in list order. An empty list writes nothing.
        /// </summary>
        private void GetPatientCaseEduFormsData(IEntityObjectList<ViewPatientCaseCSEduForm> eduForms)
        {
            if (eduForms.Count == 0)
                return;

            List<string> atts = new List<string>();
            
            // Write this block of data
            writer.WriteStartElement(FieldNames.CaseEduForms.ToString());

            // Write out the earliest modification date
            DateTime timestamp = DateTime.Now;
            // The search starts from the current time, so a form dated in the future never becomes
            // the ChangeDate.
            foreach (ViewPatientCaseCSEduForm csEduForms in eduForms)
            {
                if (timestamp.CompareTo(csEduForms.LastModifiedDate) > 0)
                {
                    timestamp = csEduForms.LastModifiedDate;
                }
            }
            writer.WriteAttributeString("ChangeDate", timestamp.ToShortDateString());
            // A new random uid is made on every call, so repeated output of the same case differs
            // in this attribute.
            writer.WriteAttributeString("ModuleUid", Guid.NewGuid().ToString());

            writer.WriteAttributeString("Type", "List");
            int counter =1;
            StringBuilder line = new StringBuilder();
            foreach (ViewPatientCaseCSEduForm csEduForms in eduForms)
            {
                // Clears the builder so each line starts empty.
                line.Length = 0;
                // For example, counter 2, Name "Knee exercises" and Notes "twice daily" give "2:
                // Knee exercises twice daily ", with a trailing space.
                line.Append(counter.ToString() + ": " + csEduForms.Name + " ");
                if (!string.IsNullOrEmpty(csEduForms.Notes))
                    line.Append(csEduForms.Notes + " ");

                FormatElement(FieldNames.CaseEduForm.ToString(), line.ToString());
                counter++;
            }

            // Cap off the block
            writer.WriteEndElement();
        }
    }
}

/*
 * Produces the XML print data for custom assessment forms filled in during a visit. Navigate turns
 * a Visit or Patient uid into the visit assessment form uids to print, filtered by
 * CustomAssessmentFormatter against an assessment form uid read from the query specification.
 * Either Load overload calls LoadData to resolve a uid to a visit and its forms, then
 * FormatElements writes visit, patient and provider data through nested content sources, followed
 * by each requested field found in the saved form XML. The writer, visit, form list, parameters
 * and parsed assessment form uid are instance state shared between these calls, so LoadData must
 * succeed before FormatElements runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Neo.Core;
using Neo.Core.Util;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Util.ChartAccess;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters;
using System.Data;
using cyviRix.FrameworkBO;
using System.Xml.Linq;
using FrameworkBO.Util.DataFormatters.ContentSourceDtos;
using FrameworkBO.Util.DataFormatters.ContentSourceMappers;
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;

namespace FrameworkBO.Util.DataFormatters
{
    public class CustomAssessmentContentSource : ContentSourceBase
    {
        /// <summary>
        /// Fields this source writes itself for every form; the field loop in FormatElements skips
        /// requested fields with these names so they are not written twice.
        /// </summary>
        public enum FieldNames
        {
            DocumentedByNames,
            DocumentationDate,
        }

        private string requestedFields;
        private string fieldParameters;
        private Visit visit;
        /// <summary>
        /// Stays Guid.Empty until IsolateParameters or ParseAssessmentFormUid finds a tag. Neither
        /// resets it, so a value parsed in one call remains for later calls whose input has no tag.
        /// </summary>
        private Guid assessmentFormUid = Guid.Empty;
        /// <summary>
        /// Forms of the loaded visit, sorted by DisplayOrder at the end of LoadData; FormatElements
        /// reads them.
        /// </summary>
        private IEntityObjectList<VisitAssessmentForm> assessmentForms;
        /// <summary>
        /// Rebuilt by each Load and Navigate call, so it captures the Prefix and writer current at
        /// that moment.
        /// </summary>
        private CustomAssessmentFormatter customAssessmentFormatter;

        private GroupBoxMapper _groupBoxMapper;

        /// <summary>
        /// Used by IsolateParameters. Each tag is 19 characters long, which sets where the uid text
        /// starts.
        /// </summary>
        private const string assessmentFormUidStart = "<AssessmentFormUid>";
        private const string assessmentFormUidEnd = "</AssessmentFormUid>";

        public CustomAssessmentContentSource()
        {
            _groupBoxMapper = new GroupBoxMapper();
        }
        /// <summary>
        /// Nested form of Load: writes into a writer supplied by an enclosing content source
        /// instead of starting its own output, and adds no wrapping element.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext objectContext, string fieldsRequestedDocument, System.Guid inVisitUid, string data, string inFieldParameters)
        {
            // An object context already held by this instance is kept; the passed one is used only
            // when none is set.
            if (this.objectContext == null)
                this.objectContext = objectContext;

            writer = inWriter;
            requestedFields = fieldsRequestedDocument;
            fieldParameters = inFieldParameters;
            this.Prefix = prefix;

            // Nothing is written when LoadData cannot resolve the uid to a visit and forms.
            if (LoadData(objectContext, inVisitUid, fieldsRequestedDocument, inFieldParameters))
            {
                FormatterInfoDto formatterInfoDto = new FormatterInfoDto();
                formatterInfoDto.prefix = Prefix;
                formatterInfoDto.writer = writer;
                customAssessmentFormatter = new CustomAssessmentFormatter(formatterInfoDto);

                FormatElements();
            }
        }


        /// <summary>
        /// This method load the Data from a particular record of Visit Object With Given Name
        /// </summary>
        public override void Load(ObjectContext context, String fieldsRequestedDocument, System.Guid inUid, string data, string inFieldParameters)
        {
            // Standalone form of Load: the uid can be a visit uid or a visit assessment form uid,
            // as LoadData resolves either.
            this.fieldParameters = inFieldParameters;
            this.requestedFields = fieldsRequestedDocument;

            if (LoadData(context, inUid, fieldsRequestedDocument, inFieldParameters))
            {
                // Output has to be initialized before the formatter DTO is built, because the DTO
                // captures the writer as it is at that moment.
                InitializeOutput();
                FormatterInfoDto formatterInfoDto = new FormatterInfoDto();
                formatterInfoDto.prefix = Prefix;
                formatterInfoDto.writer = writer;
                customAssessmentFormatter = new CustomAssessmentFormatter(formatterInfoDto);
                // Everything FormatElements writes sits inside one AssessmentForm element tagged
                // with the visit uid.
                writer.WriteStartElement("AssessmentForm");
                writer.WriteAttributeString("VisitUid", visit.VisitUid.ToString());
                FormatElements();
                writer.WriteEndElement();
            }
        } // LOAD

        /// <summary>
        /// This method terminate the output
        /// </summary>
        public override string Save()
        {
            // No output was started, for example when Load found no data, so there is nothing to
            // close.
            if (writer == null)
                return "";

            return TerminateOutput();
        }

        /// <summary>
        /// This method performs navigation for the source ojects passed into it.
        /// For example, given the Visit guid, this methods finds all the visit assessment forms associated with this guid.
        /// The returned list of Guids can be further processed.
        /// </summary>
        public override List<System.Guid> Navigate(ObjectContext context, String fromRootObject, System.Guid fromUid, string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            // The formatter is needed here only for FilterAssessmentsToGenerate; the writer it
            // receives may still be null at this point.
            FormatterInfoDto formatterInfoDto = new FormatterInfoDto();
            formatterInfoDto.prefix = Prefix;
            formatterInfoDto.writer = writer;
            customAssessmentFormatter = new CustomAssessmentFormatter(formatterInfoDto);

            switch (fromRootObject)
            {
                case "Visit":
                    // A restricted visit yields an empty list, not null, so the caller gets
                    // nothing to generate rather than an unsupported-root result.
                    if (restrictedPatientInfo != null && restrictedPatientInfo.IsRestrictedVisitUid(fromUid))
                    {
                        return new List<Guid>();
                    }

                    List<System.Guid> guidList = new List<System.Guid>();
                    // Sets assessmentFormUid from the query specification before filtering;
                    // without a tag the previously stored value is used.
                    IsolateParameters(querySpecification);

                    // The lookup runs inside this scope object created for the VisitAssessmentForm
                    // type; returning from inside the using block still disposes it.
                    using (Neo.Core.Util.ObjectContextUnloadType _objectContextUnloadType = new Neo.Core.Util.ObjectContextUnloadType(context, new Type[] { typeof(VisitAssessmentForm) }))
                    {
                        VisitAssessmentFormFactory f = new VisitAssessmentFormFactory(context);
                        var assessmentForms = f.Find("VisitUid = {0}", new object[] { fromUid });
                        if (assessmentForms != null && assessmentForms.Count > 0)
                        {
                            // Sorting before pairing keeps the returned uids in the forms' display
                            // order.
                            assessmentForms.Sort("DisplayOrder", SortDirection.Ascending);
                            var visitAssessmentUidAssessmentFormUidPairs = assessmentForms.Select(vaf => (vaf.VisitAssessmentFormUid, vaf.AssessmentFormUid));
                            // Each pair is (VisitAssessmentFormUid, AssessmentFormUid); the
                            // formatter decides which visit form uids to keep for the parsed
                            // assessment form uid.
                            guidList.AddRange(customAssessmentFormatter.FilterAssessmentsToGenerate(assessmentFormUid, visitAssessmentUidAssessmentFormUidPairs.ToList()));
                        }

                        return guidList;
                    }
                case "Patient":
                    // Checks the patient as a whole, unlike the Visit case, which checks the
                    // single visit uid.
                    if (restrictedPatientInfo != null && restrictedPatientInfo.IsRestrictedPatient)
                        return new List<Guid>();

                    List<System.Guid> guids = new List<System.Guid>();
                    IsolateParameters(querySpecification);

                    VisitFactory visitFactory = new VisitFactory(context);
                    var visits = visitFactory.Find("PatientUid={0}", new object[] { fromUid });
                    // Visits are handled oldest first, so the result lists forms grouped by visit
                    // date, each group in display order.
                    visits.Sort("VisitDate", SortDirection.Ascending);
                    if (visits != null)
                    {
                        visits.ToList().ForEach(assessmentVisit =>
                        {
                            // Same per-visit lookup and filter as the Visit case, with the results
                            // of all visits appended into one list.
                            VisitAssessmentFormFactory f = new VisitAssessmentFormFactory(context);
                            var assessmentForms = f.Find("VisitUid = {0}", new object[] { assessmentVisit.VisitUid });
                            if (assessmentForms != null && assessmentForms.Count > 0)
                            {
                                assessmentForms.Sort("DisplayOrder", SortDirection.Ascending);
                                var visitAssessmentUidAssessmentFormUidPairs = assessmentForms.Select(vaf => (vaf.VisitAssessmentFormUid, vaf.AssessmentFormUid));
                                guids.AddRange(customAssessmentFormatter.FilterAssessmentsToGenerate(assessmentFormUid, visitAssessmentUidAssessmentFormUidPairs.ToList()));
                            }
                        });
                    }

                    //Return whole list to be matched against the found list of forms to generate from the query specification on the source itself.
                    return guids;
                default:
                    // Null signals that this source cannot navigate from the given root object.
                    return null;
            }

        }

        /// <summary>
        /// Looks for the AssessmentFormUid tags within the input -- specifically in the Source string within the FormLayouts.xml file.
        /// If found, the tags are parsed and the AssessmentFormUid is stored for possible use.
        /// </summary>
        /// <param name="input"></param>
        private void IsolateParameters(string input)
        {
            // Example: for "<AssessmentFormUid>G</AssessmentFormUid>", startIndex is 0 + 19 = 19
            // and endIndex is the index of the closing tag, so the substring is exactly G. Text
            // that is not a Guid makes the Guid constructor throw.
            if (input.Contains(assessmentFormUidStart))
            {
                int startIndex = input.IndexOf(assessmentFormUidStart) + assessmentFormUidStart.Length;
                int endIndex = input.IndexOf(assessmentFormUidEnd);
                assessmentFormUid = new Guid(input.Substring(startIndex, endIndex - startIndex));
            }
        }

        /// <summary>
        /// Resolves inUid to the visit and the forms to print and returns whether printing can
        /// proceed. When inUid is not a visit uid it is tried as a visit assessment form uid, in
        /// which case only that one form is printed.
        /// </summary>
        protected bool LoadData(ObjectContext context, System.Guid inUid, string fields, string fieldParameters)
        {
            // Must run first: both branches below filter on assessmentFormUid.
            ParseAssessmentFormUid(fieldParameters);

            // When context objects are used, only objects already held locally in the context are
            // read; otherwise they are fetched through fetch specifications.
            if (UseContextObjects)
            {
                visit = (Visit)context.GetLocalObject<Visit>(inUid);
                if (visit == null)
                {
                    // Try to load forms from an outdated cache
                    VisitAssessmentForm assessmentForm = (VisitAssessmentForm)context.GetLocalObject<VisitAssessmentForm>(inUid);
                    if (assessmentForm == null)
                        return false;
                    else
                        visit = (Visit)context.GetLocalObject<Visit>(assessmentForm.VisitUid);

                    if (visit == null)
                        return false;
                    // A one-form list, so the sort and loop below treat both cases alike.
                    assessmentForms = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<VisitAssessmentForm>();
                    assessmentForms.Add(assessmentForm);
                }
                else
                {
                    FetchSpecification fetchSpecification = new FetchSpecification(typeof(VisitAssessmentForm));
                    fetchSpecification.Qualifier = Qualifier.Format("VisitUid={0} and AssessmentFormUid={1}", visit.VisitUid, assessmentFormUid);
                    // Without an assessment form uid this branch still succeeds, with an empty
                    // form list, so only the visit, patient and provider data get written.
                    if (!assessmentFormUid.Equals(Guid.Empty))
                    {
                        assessmentForms = context.GetLocalObjects<VisitAssessmentForm>(fetchSpecification);
                    }
                    else
                    {
                        assessmentForms = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<VisitAssessmentForm>();
                    }
                }
            }
            else
            {
                FetchSpecification fetchSpecification = new FetchSpecification(typeof(Visit));
                // Tries inUid as a visit uid first.
                fetchSpecification.Qualifier = Qualifier.Format("VisitUid={0}", inUid);
                visit = context.GetObject<Visit>(fetchSpecification);
                if (visit == null)
                {
                    FetchSpecification formFetchSpecification = new FetchSpecification(typeof(VisitAssessmentForm));
                    formFetchSpecification.Qualifier = Qualifier.Format("VisitAssessmentFormUid={0}", inUid);
                    VisitAssessmentForm assessmentForm = (VisitAssessmentForm)context.GetObject<VisitAssessmentForm>(formFetchSpecification);
                    if (assessmentForm == null)
                        return false;

                    // The visit fetch specification is reused with a new qualifier to load the
                    // form's visit.
                    fetchSpecification.Qualifier = Qualifier.Format("VisitUid={0}", assessmentForm.VisitUid);
                    visit = context.GetObject<Visit>(fetchSpecification);
                    if (visit == null)
                        return false;
                    assessmentForms = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<VisitAssessmentForm>();
                    assessmentForms.Add(assessmentForm);
                }
                else
                {
                    fetchSpecification = new FetchSpecification(typeof(VisitAssessmentForm));
                    // inUid is the visit uid here, since the visit was found by it.
                    fetchSpecification.Qualifier = Qualifier.Format("VisitUid={0} and AssessmentFormUid={1}", inUid, assessmentFormUid);
                    if (!assessmentFormUid.Equals(Guid.Empty))
                    {
                        assessmentForms = context.GetObjects<VisitAssessmentForm>(fetchSpecification);
                    }
                    else
                    {
                        // Unlike the context-object branch, a visit found without an assessment
                        // form uid counts as no data here.
                        return false;
                    }
                }

            }

            // Sets the order in which FormatElements writes the forms.
            assessmentForms.Sort("DisplayOrder", SortDirection.Ascending);
            PersonFactory personFactory = new PersonFactory(context);

            // The Person returned here is not used; FormatElements later looks up the same
            // LastModifiedByUid with GetLocalObject on the form's context, so the editor is looked
            // up here first.
            foreach (VisitAssessmentForm assessmentForm in assessmentForms)
            {
                if (assessmentForm.LastModifiedByUid != Guid.Empty)
                    personFactory.FindObject(assessmentForm.LastModifiedByUid);
            }

            return true;
        }

        //These are strings that will build the inner content of our Form instance
        protected void FormatElements()
        {
            DesignerContentSourceFields formatter = new DesignerContentSourceFields();
            VisitContentSource visitContentSource = new VisitContentSource();
            visitContentSource.UseContextObjects = UseContextObjects;
            visitContentSource.NestedCall = true;
            // The nested sources write visit, patient and provider data to the same writer; their
            // prefixes "InVisit" and "For" match the field names skipped in the loop below.
            visitContentSource.Load(writer, "InVisit", objectContext, requestedFields, visit.VisitUid, null, null);

            PatientContentSource patientContentSource = new PatientContentSource();
            patientContentSource.UseContextObjects = UseContextObjects;
            patientContentSource.NestedCall = true;
            patientContentSource.Load(writer, "For", objectContext, requestedFields, visit.PatientUid, null, null);

            ProviderContentSource providerContentSource = new ProviderContentSource();
            providerContentSource.UseContextObjects = UseContextObjects;
            providerContentSource.NestedCall = true;
            providerContentSource.Load(writer, "InVisit", objectContext, requestedFields, visit.ProviderUid, null, null);
            var formElementsToBeIgnored = new List<string>();

            if (assessmentForms != null)
            {
                IEntityObjectList<VisitAssessmentForm> forms = Neo.Core.ObjectContext.EntityMapFactory.CreateEntityList<VisitAssessmentForm>();
                // When VisitAssessmentFormUid names one of the loaded forms, only that form is
                // printed; if it matches none, all forms are printed, so a stale uid does not
                // blank the output.
                if (VisitAssessmentFormUid != Guid.Empty)
                {
                    List<VisitAssessmentForm> tempForm = assessmentForms.Where(x => x.VisitAssessmentFormUid == VisitAssessmentFormUid).ToList();
                    if (tempForm != null && tempForm.Count > 0)
                    {
                        forms.Add(tempForm[0]);
                    }
                    else
                    {
                        forms = assessmentForms;
                    }
                }
                else
                {
                    forms = assessmentForms;
                }

                foreach (VisitAssessmentForm assessmentForm in forms)
                {
                    // Forms without an editor uid get no DocumentedBy element, but still get a
                    // DocumentationDate.
                    if (assessmentForm == null)
                        continue;

                    if (assessmentForm.LastModifiedByUid != Guid.Empty)
                    {
                        Person lastModifiedBy = assessmentForm.Context.GetLocalObject<Person>(assessmentForm.LastModifiedByUid);
                        if (lastModifiedBy != null)
                            FormatName("DocumentedBy", lastModifiedBy);
                    }

                    FormatDateNode(FieldNames.DocumentationDate.ToString(), assessmentForm.LastModifiedDate);

                    // Forms with empty Data get only the DocumentedBy and date elements, and the
                    // loop moves on to the next form.
                    if (!string.IsNullOrEmpty(assessmentForm.Data))
                    {
                        XmlDocument userData = new XmlDocument();
                        userData.LoadXml(assessmentForm.Data);

                        //Remove the ControlStates nodes to get around issue managing controls for XMLDocument, which the PRM Design components utilize. By dumping the ControlStates, we
                        //can be assured they will not try to rehydrate the contents back into objects and fail due to a corrupted or misinterpreted type.
                        //https://msdn.microsoft.com/en-us/library/system.web.ui.pair(v=vs.110).aspx
                        var controlStates = userData.SelectSingleNode("data/current/ControlStates");
                        if (controlStates != null)
                        {
                            controlStates.ParentNode?.RemoveChild(controlStates);
                        }

                        XmlDocument xmldocParam = new XmlDocument();
                        XmlNode fieldParamRoot = xmldocParam.CreateNode(XmlNodeType.Element, "FieldParmRoot", null);
                        // The field parameters are a sequence of Field elements without one root,
                        // so they are wrapped in a temporary root element before selecting them.
                        fieldParamRoot.InnerXml = fieldParameters;
                        XmlNodeList fieldList = fieldParamRoot.SelectNodes("Field");

                        foreach (XmlNode field in fieldList)
                        {
                            string fieldName = field.Attributes[_fieldName].Value;
                            // Fields starting with "For" or "InVisit" were written by the nested
                            // sources above, and the two FieldNames fields were written before the
                            // loop.
                            if (fieldName != null
                                && !fieldName.StartsWith("For")
                                && !fieldName.StartsWith("InVisit")
                                && fieldName != FieldNames.DocumentedByNames.ToString()
                                && fieldName != FieldNames.DocumentationDate.ToString())
                            {
                                XmlNode formElement = field.SelectSingleNode("Format");

                                if (formElement != null)
                                {
                                    string xpath = formElement.Attributes["xpath"].Value;
                                    // Example: "/12Temp" becomes "/_12Temp", since an XML element
                                    // name cannot start with a digit. Joined below it gives
                                    // "data/current//_12Temp", which searches all descendants of
                                    // current.
                                    if (xpath.StartsWith("/") && Char.IsNumber(xpath, 1))
                                        xpath = "/_" + xpath.Substring(1);

                                    if (xpath != null)
                                    {
                                        XmlNode userDataNode = userData.SelectSingleNode("data/current/" + xpath);

                                        // Fallback in case the data node doesn't start with <current>
                                        if (userDataNode == null)
                                        {
                                            userDataNode = userData.SelectSingleNode("data/" + xpath);
                                        }

                                        if (userDataNode != null)
                                        {
                                            // A Guid attribute on the saved node is passed on as
                                            // an extra SelectedGuid key and value pair.
                                            var guidAttribute = userDataNode.Attributes["Guid"];
                                            var additionalOutputKeyValuePairs = new List<KeyValuePair<string, string>>();

                                            if (guidAttribute != null)
                                            {
                                                additionalOutputKeyValuePairs.Add(new KeyValuePair<string, string>("SelectedGuid", guidAttribute.Value));
                                            }

                                            // formData is the control's definition in the
                                            // assessment form's designer XML, looked up by the
                                            // saved node's name; it can be null.
                                            XmlElement formData = formatter.GetElementByControlName(assessmentForm.AssessmentForm.Data, userDataNode.Name);
                                            XmlInformationDto userDataInformation = new XmlInformationDto { userDataNode = userDataNode, userData = userData, field = field, formData = formData };

                                            //Control Procedure Units
                                            if (formData != null
                                                && (ContentSourceUtil.IsControlType(userDataNode, ControlTypes.ControlProcedureUnits) || ContentSourceUtil.IsControlProcedureUnit(formData)))
                                            {
                                                // Procedure unit controls are written as one element
                                                // and the rest of this field's handling is skipped.
                                                var controlProcedureUnitsDto = ControlProcedureUnitsMapper.Map(userDataNode.OuterXml, userDataNode.Name, formData);
                                                FormatElement(controlProcedureUnitsDto.name, controlProcedureUnitsDto.ToString());
                                                continue;
                                            }

                                            //Else, we effectively break everything up into key value pairs, and format them
                                            //First, we grab the field name declared in the layout, and mine it for a period ".", in case it's a DataSource like fieldname.ControlName
                                            //If we find a period, we need ANOTHER node, irrespective of the extra name nodes the component already created for us.
                                            string[] splitFormData = field.InnerText.Split('.');
                                            // Example: field text
                                            // "DataObject.FieldName.ControlName" gives
                                            // "ControlName". Split always returns at least one
                                            // element; empty text gives an empty name, which skips
                                            // the radio button step.
                                            string pairedName = splitFormData.Any() ? splitFormData[splitFormData.Length - 1].ToString() : string.Empty;

                                            //Data Control Load -- this section puts a namenode and a valuenode into a specific format for printing
                                            //9999.0000, DataObject.FieldName.ControlName 
                                            XmlAttribute valueAttribute = userDataNode.Attributes["Value"];
                                            // A value-bearing control is written once, even when
                                            // several requested fields point at it.
                                            if (!ContentSourceUtil.IsNullOrEmtpy(valueAttribute) && !formElementsToBeIgnored.Contains(userDataNode.Name))
                                            {
                                                string controleType = userDataNode.Attributes["ControlType"]?.Value;
                                                string label = userDataNode.Attributes[FieldConstants.Label]?.Value;
                                                var controlType = controleType as string;


                                                if (controlType == ControlTypes.PrmCheckBox)
                                                {
                                                    // A checkbox counts as checked only when its Value
                                                    // is exactly "true" in lower case.
                                                    customAssessmentFormatter.FormatCheckbox(userDataNode.Name, valueAttribute.Value == true.ToString().ToLower(), label, additionalOutputKeyValuePairs);
                                                }
                                                else
                                                {

                                                    // The extra pairs are flattened into alternating
                                                    // keys and values, for example ["SelectedGuid", G].
                                                    FormatElement(userDataNode.Name, valueAttribute.Value, additionalOutputKeyValuePairs.SelectMany(kvp => new[] { kvp.Key, kvp.Value }).ToList());
                                                }

                                                formElementsToBeIgnored.Add(userDataNode.Name);
                                            }

                                            //GroupBox, which requires InnerXML 
                                            if (userDataNode.Attributes[FieldConstants.ControlType]?.Value == ControlTypes.PrmGroupBox || ContentSourceUtil.IsNullOrEmtpy(valueAttribute))
                                            {
                                                // The field's inner XML may start with text such as
                                                // the dotted field name, so parsing starts at the
                                                // first '<'.
                                                var index = field.InnerXml.IndexOf('<');
                                                index = index < 0 ? 0 : index;
                                                var innerXML = XElement.Parse(field.InnerXml.Substring(index));

                                                //DYNAMIC GROUPBOX
                                                string attribute = innerXML.Attribute(FieldConstants.ControlsToPrint)?.Value;
                                                bool isTextOnly = innerXML.Attribute(FieldConstants.TextOnly)?.Value.ToLower() == true.ToString().ToLower();
                                                string groupBoxDynamicId = ContentSourceUtil.GenerateGroupBoxDynamicId(attribute, isTextOnly) ?? string.Empty; //generate dynamic id
                                                string buttonValue = userDataNode.Name + FieldConstants.ButtonValue;
                                                // Example: a node "Box1" with dynamic id "D" gets
                                                // the key Box1 + ButtonValue + ".D", so the same
                                                // group box is written once for each distinct
                                                // ControlsToPrint and TextOnly combination.
                                                string formElementKey = string.IsNullOrEmpty(groupBoxDynamicId) ? buttonValue : buttonValue + "." + groupBoxDynamicId;

                                                if (!formElementsToBeIgnored.Contains(formElementKey))
                                                {
                                                    XmlAttribute checkedAttribute = userDataNode.Attributes[FieldConstants.Checked];
                                                    XmlAttribute labelAttribute = userDataNode.Attributes[FieldConstants.Label];

                                                    if (ContentSourceUtil.IsControlType(userDataNode, ControlTypes.PrmGroupBox) || ContentSourceUtil.IsGroupBox(formData))
                                                    {
                                                        var groupBoxDto = _groupBoxMapper.Map(userDataInformation);
                                                        // The list passes this instance's dynamicId followed
                                                        // by the generated group box id to the element
                                                        // writer.
                                                        FormatElement(buttonValue, groupBoxDto != null ? groupBoxDto.ToString() : string.Empty, new List<string> { dynamicId, groupBoxDynamicId });
                                                        formElementsToBeIgnored.Add(formElementKey);
                                                    }
                                                    else if (checkedAttribute != null && labelAttribute != null)
                                                    {
                                                        // A non-group-box control with both Checked and
                                                        // Label attributes is written as its label text
                                                        // under the button name.
                                                        FormatElement(buttonValue, labelAttribute.InnerText);
                                                        formElementsToBeIgnored.Add(formElementKey);
                                                    }
                                                }
                                            }

                                            //Format Elements
                                            if (!string.IsNullOrEmpty(pairedName) && !formElementsToBeIgnored.Contains(pairedName))
                                            {
                                                //Radio Buttons
                                                if (formElement.Attributes[ControlTypes.RadioButton]?.Value != null)
                                                {
                                                    string checkedValue = userDataNode.Attributes[FieldConstants.Checked]?.Value;
                                                    // Each radio option is a separate field whose last
                                                    // name segment is compared, trimmed, with the node's
                                                    // Checked value; only the matching option gets its
                                                    // label as text.
                                                    bool isChecked = checkedValue != null && checkedValue == pairedName.Trim();
                                                    string text = isChecked ? userDataNode.Attributes[FieldConstants.Label]?.Value : string.Empty;

                                                    customAssessmentFormatter.FormatRadioButton(pairedName, isChecked, text, additionalOutputKeyValuePairs);
                                                    // Each option name is written once, whether it was
                                                    // checked or not.
                                                    formElementsToBeIgnored.Add(pairedName);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Returning here ends the method after the first form with non-empty Data,
                        // so forms after it in the list are not processed.
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the assessment form uid from field parameters such as
        /// "&lt;AssessmentFormUid&gt;G&lt;/AssessmentFormUid&gt;". Null or empty input, a missing
        /// tag or empty tag content leaves the stored uid unchanged.
        /// </summary>
        private void ParseAssessmentFormUid(string parameters)
        {
            if (parameters == null || parameters.Length < 1)
                return;
            if (!parameters.Contains("AssessmentFormUid"))
                return;
            int startIndex = parameters.IndexOf("AssessmentFormUid");
            if (startIndex < 0)
                return;
            // 18 is the 17 characters of "AssessmentFormUid" plus the closing '>'. With the tag at
            // index 0, IndexOf finds the name at 1 and the uid starts at 19.
            startIndex += 18;
            int endIndex = parameters.IndexOf("</AssessmentFormUid", startIndex);
            // endIndex equal to startIndex means the tag has no content, so nothing is parsed.
            if (endIndex < 0 || endIndex <= startIndex)
                return;
            string strGuid = parameters.Substring(startIndex, endIndex - startIndex);
            if (strGuid != null)
                assessmentFormUid = new Guid(strGuid);
        }
    }
}

/*
 * Writes selected fields of a patient's user-defined XML as elements. LoadData runs
 * PrepareMappings and then finds the patient by uid, falling back to treating the uid as a visit
 * uid and loading that visit's patient. It reads from the local context or through a fetch, and
 * returns true even when no patient is found. Load then builds a CustomPatientFormatter over the
 * same prefix and writer. FormatElements walks each Field in the parameters, looks up the matching
 * element under data in the patient's XML, and writes each element name at most once. Navigate
 * always returns an empty list.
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
    internal class CustomPatientContentSource : ContentSourceBase
    {
        // uids and cataloged parameters
        string requestedFields;
        /// <summary>
        /// XML fragment of Field elements, each with a Format child, that FormatElements parses to
        /// choose what to write.
        /// </summary>
        string fieldParameters;

        // external information objects
        Patient patient;
        /// <summary>
        /// Shares this source's Prefix and writer; it must exist before FormatElements, which calls
        /// it for every non-radio field.
        /// </summary>
        private CustomPatientFormatter customPatientFormatter;

        /// <summary>
        /// Set only through the WithinVisit setter.
        /// </summary>
        private bool withinVisit = false;
        private Guid withinVisitUid = Guid.Empty;

        #region Initialization
        public CustomPatientContentSource() { }

        /// <summary>
        /// Writes into the caller's writer with no wrapping element; the formatter is built only
        /// after LoadData so it picks up the Prefix set just above.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext objectContext, string fieldsRequestedDocument,
        Guid inPatientUid, string data, string inFieldParameters)
        {
            if (this.objectContext == null)
            {
                this.objectContext = objectContext;
            }
            this.writer = inWriter;
            this.requestedFields = fieldsRequestedDocument;
            this.fieldParameters = inFieldParameters;
            this.Prefix = prefix;

            if (!LoadData(objectContext, inPatientUid, fieldsRequestedDocument, inFieldParameters))
            {
                return;
            }

            customPatientFormatter = new CustomPatientFormatter(
                new FormatterInfoDto { prefix = Prefix, writer = writer});

            FormatElements();
        }

        /// <summary>
        /// The PatientUid attribute holds the uid as passed, which is a visit uid when LoadData
        /// resolved the patient through a visit.
        /// </summary>
        public override void Load(ObjectContext context, string fieldsRequestedDocument,
            Guid inPatientUid, string data, string inFieldParameters)
        {
            this.fieldParameters = inFieldParameters;

            if (LoadData(context, inPatientUid, fieldsRequestedDocument, inFieldParameters))
            {
                InitializeOutput();

                customPatientFormatter = new CustomPatientFormatter(
                  new FormatterInfoDto { prefix = Prefix, writer = writer });

                writer.WriteStartElement("Patient");
                writer.WriteAttributeString("PatientUid", inPatientUid.ToString());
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
        public override List<Guid> Navigate(ObjectContext context, string fromRootObject, Guid fromUid,
          string querySpecification, RestrictedPatient restrictedPatientInfo)
        {
            List<Guid> patientCaseUids = new List<Guid>();

            return patientCaseUids;
        }

        public Guid WithinVisit
        {
            get { return withinVisitUid; }
            set
            {
                withinVisitUid = value;
                // Assigning Guid.Empty clears the flag; any other uid sets it.
                withinVisit = (withinVisitUid == Guid.Empty ? false : true);
            }
        }

        /// <summary>
        /// Tries PersonUid first, then VisitUid and that visit's PatientUid. When neither matches,
        /// patient stays null, true is still returned and FormatElements writes nothing.
        /// </summary>
        protected bool LoadData(ObjectContext context, Guid inPatientUid, string fields,
            string fieldParameters)
        {
            PrepareMappings(fieldParameters, context);
            if (UseContextObjects)
            {
                FetchSpecification objSpec = new FetchSpecification(typeof(Patient));
                objSpec.Qualifier = Qualifier.Format("PersonUid={0}", inPatientUid);
                patient = context.GetLocalObject<Patient>(objSpec);
                if (patient == null)
                {
                    FetchSpecification visitSpec = new FetchSpecification(typeof(Visit));
                    visitSpec.Qualifier = Qualifier.Format("VisitUid={0}", inPatientUid);
                    Visit visit = context.GetLocalObject<Visit>(visitSpec);
                    if (visit != null)
                    {
                        objSpec.Qualifier = Qualifier.Format("PersonUid={0}", visit.PatientUid);
                        patient = context.GetLocalObject<Patient>(objSpec);
                    }
                }
            }
            else
            {
                FetchSpecification objSpec = new FetchSpecification(typeof(Patient));
                objSpec.Qualifier = Qualifier.Format("PersonUid={0}", inPatientUid);
                patient = context.GetObject<Patient>(objSpec);
                if (patient == null)
                {
                    FetchSpecification visitSpec = new FetchSpecification(typeof(Visit));
                    visitSpec.Qualifier = Qualifier.Format("VisitUid={0}", inPatientUid);
                    Visit visit = context.GetObject<Visit>(visitSpec);
                    if (visit != null)
                    {
                        objSpec.Qualifier = Qualifier.Format("PersonUid={0}", visit.PatientUid);
                        patient = context.GetObject<Patient>(objSpec);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// fieldNames records every element name already written, so a name is emitted only once
        /// even if several Field entries point at it.
        /// </summary>
        protected void FormatElements()
        {
            // dsipaly the data in the xml format
            List<string> fieldNames = new List<string>();
            if (patient != null && patient.UserDefinedXml != null && patient.UserDefinedXml.Length > 0)
            {
                XmlDocument patientXmlDocument = new XmlDocument();
                patientXmlDocument.LoadXml(patient.UserDefinedXml);

                #region --- if using an animator - select the fieldname from the animator ---
                /// Animator control XML format
                /// <Control configurationName="CustomPatientInformation" 
                ///        configurationUid="f2d8f0cf-2405-4b32-8e98-48fa830fbb1d">
                ///    <Parameter token="PatientInformation" value="&lt;Fields&gt;&lt;Field name="PatientUDCode"&gt;&lt;Format xpath="PT_CUS_CheckSM"
                ///          CheckBox="PT_CUS_CheckSM" /&gt;&lt;/Field&gt;&lt;Field name="PatientUDData"&gt;&lt;Format xpath="PT_CUS_Text"
                ///          type="string" /&gt;&lt;/Field&gt;&lt;Field name="PatientUDData2"&gt;&lt;Format xpath="PT_CUS_RadioButton0"
                ///          type="string" /&gt;&lt;/Field&gt;&lt;/Fields&gt;" />
                /// </Control>
                /// </summary>
                XmlDocument parmXml = new XmlDocument();
                // Wrapping the parameters in a FieldParmRoot element lets a fragment with several
                // top-level Field elements parse, and "Field" then selects only those direct
                // children.
                XmlNode root = parmXml.CreateNode(XmlNodeType.Element, "FieldParmRoot", null);
                root.InnerXml = fieldParameters;
                XmlNodeList fields = root.SelectNodes("Field");

                foreach (XmlNode fieldNode in fields)
                {
                    XmlNode formatNode = fieldNode.SelectSingleNode("Format");
                    if (formatNode != null)
                    {
                        // Every Format element needs an xpath attribute; this read sits outside
                        // the try block below, so its exceptions reach the caller.
                        string xpath = formatNode.Attributes["xpath"].Value;
                        if (xpath != null)
                        {
                            string radio = null;
                            if (formatNode.Attributes["RadioButton"] != null)
                            {
                                radio = formatNode.Attributes["RadioButton"].Value;
                            }

                            // The path is relative to the root data element; for example, xpath
                            // PT_CUS_Text selects data/PT_CUS_Text.
                            XmlNode uddElement = patientXmlDocument.SelectSingleNode("data/" + xpath);
                            // element could be no longer be on the form
                            if (uddElement != null)
                            {
                                XmlAttribute guidAttr = uddElement.Attributes["Guid"];

                                List<string> attributes = new List<string>();

                                // Any exception while handling one field is swallowed, and that
                                // field's remaining output is skipped before moving on to the next
                                // field.
                                try
                                {
                                    if (guidAttr != null && !string.IsNullOrEmpty(guidAttr.Value))
                                    {
                                        // The Guid attribute may hold several values separated by
                                        // ';'. Only the first is used, and only if it parses as a
                                        // Guid. MappedValue is added only when the lookup returns
                                        // non-empty text. These attributes reach the output only
                                        // on the non-radio branch.
                                        string[] guidValues = guidAttr.Value.Split(';');
                                        Guid guidVal;
                                        if (Guid.TryParse(guidValues[0], out guidVal))
                                        {
                                            attributes.Add("SelectedGuid");
                                            attributes.Add(guidValues[0]);

                                            string mappedVal = this.FindMappedValue(uddElement.Name, guidVal);
                                            if (mappedVal.Length > 0)
                                            {
                                                attributes.Add("MappedValue");
                                                attributes.Add(mappedVal);
                                            }
                                        }
                                    }

                                    if (radio != null)
                                    {
                                        // The last '.' part of the Field's inner text becomes the
                                        // element name, and the value is "True" or "False". For
                                        // inner text "Form.Smoker.Yes" this writes an element Yes,
                                        // which is "True" when Checked equals "Yes".
                                        string[] radioParts = fieldNode.InnerText.Split('.');
                                        if (radioParts.Length > 0)
                                        {
                                            int siteUddtIndex = radioParts.Length - 1;
                                            if (!fieldNames.Contains(radioParts[siteUddtIndex]))
                                            {
                                                FormatElement(radioParts[siteUddtIndex],
                                                  (uddElement.Attributes["Checked"] != null &&
                                                  uddElement.Attributes["Checked"].Value == radioParts[siteUddtIndex].Trim()).ToString());
                                                fieldNames.Add(radioParts[siteUddtIndex]);
                                            }
                                        }
                                        // The label is written once per element, and only when
                                        // both Checked and Label are present.
                                        if (!fieldNames.Contains(uddElement.Name + "ButtonValue"))
                                        {
                                            XmlAttribute checkedElement = uddElement.Attributes["Checked"];
                                            XmlAttribute labelElement = uddElement.Attributes["Label"];
                                            if (checkedElement != null && labelElement != null)
                                            {
                                                FormatElement(uddElement.Name + "ButtonValue", labelElement.InnerText);
                                                fieldNames.Add(uddElement.Name + "ButtonValue");
                                            }
                                        }
                                    }
                                    else if (!fieldNames.Contains(uddElement.Name))
                                    {
                                        // The value comes from the formatter's GetControlXmlValue,
                                        // carrying any SelectedGuid and MappedValue attributes
                                        // gathered above.
                                        FormatElement(uddElement.Name, customPatientFormatter.GetControlXmlValue(uddElement), attributes);
                                        fieldNames.Add(uddElement.Name);
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
                #endregion --- if using an animator - select the fieldname from the animator ---
            }
        }
        #endregion Data Access
    }
}

/*
 * Writes the user-entered form data saved on one visit into an XML writer, one element per
 * requested field. Each Load overload stores its inputs and calls LoadData to get the VisitData by
 * uid. Only when a visit is found does it create a CustomVisitFormatter bound to the current
 * Prefix and writer, and then run FormatElements. FormatElements walks every Field in the field
 * parameters, finds the form layout for the field's data tag, and locates the matching node under
 * "data/" in the visit XML. It then writes procedure units, plain values, code descriptions, group
 * boxes or radio buttons for that node. Save returns the built output through TerminateOutput, or
 * an empty string when no writer was ever set.
 */
using FrameworkBO.Util.DataFormatters.ContentSourceDtos;
using FrameworkBO.Util.DataFormatters.ContentSourceFormatters.FormatterDtos;
using FrameworkBO.Util.DataFormatters.ContentSourceMappers;
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;
using cyviRix.FrameworkBO.FormattingTemplates.DataFormatters.ContentSourceFormatters;
using cyviRix.FrameworkBO.Util.ChartAccess;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using IQualifier = Neo.Core.Qualifier;

namespace FrameworkBO.Util.DataFormatters
{
    internal class CustomVisitContentSource : ContentSourceBase
    {
        private string requestedFields;
        /// <summary>
        /// XML fragment of Field elements, each with a Format child whose xpath attribute names a
        /// node in the visit data; FormatElements wraps it in a FieldParmRoot element so the
        /// fragment can be parsed.
        /// </summary>
        private string fieldParameters;
        /// <summary>
        /// Created once in the constructor and reused for every group box field this instance
        /// formats.
        /// </summary>
        private FrameworkBO.Util.DataFormatters.ContentSourceMappers.GroupBoxMapper _groupBoxMapper;
        /// <summary>
        /// Set by LoadData; when it stays null, both Load overloads return before anything is
        /// written.
        /// </summary>
        private VisitData visit;
        /// <summary>
        /// Must be created before FormatElements runs, because radio button output goes through it.
        /// </summary>
        private CustomVisitFormatter customVisitFormatter;

        public CustomVisitContentSource()
        {
            this._groupBoxMapper = new FrameworkBO.Util.DataFormatters.ContentSourceMappers.GroupBoxMapper();
        }
        /// <summary>
        /// Writes into the caller's writer with no wrapping element. A context already held by this
        /// instance takes precedence over the one passed in.
        /// </summary>
        public override void Load(XmlTextWriter inWriter, string prefix, ObjectContext context, string fieldsRequestedDocument, Guid inPatientUid, string data, string inFieldParameters)
        {
            if (this.objectContext == null)
                this.objectContext = context;
            this.writer = inWriter;
            this.requestedFields = fieldsRequestedDocument;
            this.fieldParameters = inFieldParameters;
            this.Prefix = prefix;
            // When no visit is found, no formatter is created and the writer is left untouched.
            if (!LoadData(objectContext, inPatientUid, fieldsRequestedDocument, inFieldParameters))
                return;

            // Built after Prefix and writer are assigned so the formatter receives the current
            // values.
            customVisitFormatter = new CustomVisitFormatter(new FormatterInfoDto()
            {
                prefix = this.Prefix,
                writer = this.writer
            });

            FormatElements();
        }
        /// <summary>
        /// Uses the output that InitializeOutput prepares instead of a caller's writer, and wraps
        /// all fields in a Visit element.
        /// </summary>
        public override void Load(ObjectContext context, string fieldsRequestedDocument, Guid inVisitUid, string data, string inFieldParameters)
        {
            if (this.objectContext == null)
                this.objectContext = context;
            this.fieldParameters = inFieldParameters;
            if (!LoadData(objectContext, inVisitUid, fieldsRequestedDocument, inFieldParameters))
                return;

            // Runs only after a visit is found, so a failed lookup leaves writer unset and Save
            // returns an empty string.
            this.InitializeOutput();

            customVisitFormatter = new CustomVisitFormatter(new FormatterInfoDto()
            {
                prefix = this.Prefix,
                writer = this.writer
            });

            // Output shape: a Visit element whose VisitUid attribute holds the uid in
            // Guid.ToString format, with the field elements inside it.
            writer.WriteStartElement("Visit");
            writer.WriteAttributeString("VisitUid", inVisitUid.ToString());
            FormatElements();
            writer.WriteEndElement();
        }

        /// <summary>
        /// Returns an empty string when no writer was assigned, for example after the second Load
        /// found no visit.
        /// </summary>
        public override string Save()
        {
            if (this.writer == null)
                return "";

            return this.TerminateOutput();
        }

        /// <summary>
        /// Returns an empty list, so no further objects are reached from a visit.
        /// </summary>
        public override List<Guid> Navigate(
          ObjectContext context,
          string fromRootObject,
          Guid fromUid,
          string querySpecification,
          RestrictedPatient restrictedPatientInfo)
        {
            customVisitFormatter = new CustomVisitFormatter(new FormatterInfoDto()
            {
                prefix = this.Prefix,
                writer = this.writer
            });

            return new List<Guid>();
        }

        /// <summary>
        /// UseContextObjects chooses the source: the context's local object with this uid, or a
        /// database fetch qualified by VisitUid. Returns false only when neither yields a visit.
        /// </summary>
        protected bool LoadData(ObjectContext context, Guid inVisitUid, string fields, string fieldParameters)
        {
            if (this.objectContext == null)
                this.objectContext = context;
            if (this.UseContextObjects)
            {
                this.visit = this.objectContext.GetLocalObject<VisitData>((object)inVisitUid);
            }
            else
            {
                FetchSpecification fetchSpecification = new FetchSpecification(typeof(VisitData));

                fetchSpecification.Qualifier = (IQualifier)Qualifier.Format("VisitUid={0}", (object)inVisitUid);
                this.visit = this.objectContext.GetObject<VisitData>((IFetchSpecification)fetchSpecification);
            }
            if (this.visit == null)
                return false;

            return true;
        }

        /// <summary>
        /// Each output key is guarded by renderedItems, so fields that share an xpath, group box id
        /// or radio option are written once. The first matching Field entry wins.
        /// </summary>
        protected void FormatElements()
        {
            DesignerContentSourceFields designerContentSourceFields = new DesignerContentSourceFields();
            List<KeyValuePair<string, ListFormLayout>> layouts = new List<KeyValuePair<string, ListFormLayout>>();
            List<string> renderedItems = new List<string>();
            // A visit with null or empty Data writes nothing.
            if (this.visit != null && this.visit.Data != null && this.visit.Data.Length > 0)
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(this.visit.Data);
                XmlDocument xDoc = new XmlDocument();
                // The field parameters may hold several sibling Field elements. Setting them as
                // the InnerXml of a new FieldParmRoot element lets SelectNodes("Field") read them
                // as direct children.
                XmlNode node1 = xDoc.CreateNode(XmlNodeType.Element, "FieldParmRoot", (string)null);
                node1.InnerXml = this.fieldParameters;
                XmlNodeList xmlNodeList = node1.SelectNodes("Field");
                foreach (XmlNode node2 in xmlNodeList)
                {
                    // Extra attributes for the output element, later flattened to key, value, key,
                    // value. For example, Xpath "Tag/Age" and a Guid give ["Xpath", "Tag/Age",
                    // "SelectedGuid", "<guid>"].
                    List<KeyValuePair<string, string>> keyValuePairList = new List<KeyValuePair<string, string>>();
                    XmlNode xmlNode1 = node2.SelectSingleNode("Format");
                    // A Field without a Format child is skipped.
                    if (xmlNode1 != null)
                    {
                        string xpath = xmlNode1.Attributes["xpath"].Value;
                        if (xpath != null)
                        {
                            ListFormLayout layout = (ListFormLayout)null;
                            // The data tag is the xpath text before the first slash, so
                            // "Tag/Control" gives "Tag"; an xpath with no slash is used whole
                            // as the data tag.
                            int slashIndex = xpath.IndexOf('/');
                            string dataTag = slashIndex < 0 ? xpath : xpath.Substring(0, slashIndex);
                            if (!string.IsNullOrEmpty(dataTag))
                            {

                                // Checks the layouts list first. When no entry has this data tag,
                                // the layout is looked up by the visit's clinical note type and
                                // the data tag.
                                foreach (KeyValuePair<string, ListFormLayout> keyValuePair in layouts)
                                {
                                    if (keyValuePair.Key == dataTag)
                                    {
                                        layout = keyValuePair.Value;
                                        break;
                                    }
                                }
                                if (layout == null)
                                {
                                    // A visit with no Visit object queries with Guid.Empty. When
                                    // nothing matches, layout stays null and the field is skipped
                                    // at the check below.
                                    RelFormLayoutClinicalNoteType clinicalNoteType = new RelFormLayoutClinicalNoteTypeFactory(this.visit.Context)
                                        .FindFirst("ClinicalNoteTypeUid={0} AND DataTag={1}", 
                                        (object)(this.visit.Visit == null ? Guid.Empty : this.visit.Visit.ClinicalNoteTypeUid), 
                                        (object)dataTag);
                                    layout = clinicalNoteType == null ? null : clinicalNoteType.FormLayout;
                                }
                            }
                            keyValuePairList.Add(new KeyValuePair<string, string>("Xpath", xpath));
                            // Visit data is rooted at a "data" element, so xpath "Tag/Age" selects
                            // data/Tag/Age.
                            XmlNode xmlNode2 = xmlDocument.SelectSingleNode("data/" + xpath);
                            // Both a saved node and a layout are required; otherwise nothing at
                            // all is written for this field, not even a radio button.
                            if (xmlNode2 != null && layout != null)
                            {
                                // The node's Guid attribute, when present, is passed along as
                                // SelectedGuid.
                                XmlAttribute xmlAttribute = xmlNode2.Attributes["Guid"];
                                if (xmlAttribute != null)
                                    keyValuePairList.Add(new KeyValuePair<string, string>("SelectedGuid", xmlAttribute.Value));

                                // The designer Object matching the saved node's name. It is null
                                // when the layout data is empty, does not parse, or has no such
                                // control.
                                XmlElement xmlElement = designerContentSourceFields.GetElementByControlName(layout.Data, xmlNode2.Name);
                                XmlInformationDto xmlInformationDto = new XmlInformationDto()
                                {
                                    userDataNode = xmlNode2,
                                    userData = xmlDocument,
                                    field = node2,
                                    formData = xmlElement
                                };
                                if (xmlElement != null)
                                {
                                    // Procedure units are recognised by either the saved node's
                                    // control type or the designer element. They are written as
                                    // the mapped DTO's text under its own name, and the continue
                                    // skips every later branch for this field.
                                    if (ContentSourceUtil.IsControlType(xmlNode2, ControlTypes.ControlProcedureUnits) || ContentSourceUtil.IsControlProcedureUnit(xmlElement))
                                    {
                                        ControlProcedureUnitsDto procedureUnitsDto = ControlProcedureUnitsMapper.Map(xmlNode2.OuterXml, xpath, xmlElement);
                                        this.FormatElement(procedureUnitsDto.name, procedureUnitsDto.ToString(), Enumerable.ToList<string>(Enumerable.SelectMany<KeyValuePair<string, string>, string>((IEnumerable<KeyValuePair<string, string>>)keyValuePairList, (Func<KeyValuePair<string, string>, IEnumerable<string>>)(kvp => (IEnumerable<string>)new string[2]
                                        {
                      kvp.Key,
                      kvp.Value
                                        }))));
                                        continue;
                                    }
                                }
                                XmlAttribute xmlAttribute1 = xmlNode2.Attributes["Value"];
                                // A Value attribute is written under the node name, once per
                                // xpath.
                                if (!Enumerable.Contains<string>((IEnumerable<string>)renderedItems, xpath) && xmlNode2.Attributes["Value"] != null)
                                {
                                    this.FormatElement(xmlNode2.Name, xmlNode2.Attributes["Value"].Value, Enumerable.ToList<string>(Enumerable.SelectMany<KeyValuePair<string, string>, string>((IEnumerable<KeyValuePair<string, string>>)keyValuePairList, (Func<KeyValuePair<string, string>, IEnumerable<string>>)(kvp => (IEnumerable<string>)new string[2]
                                    {
                    kvp.Key,
                    kvp.Value
                                    }))));
                                    renderedItems.Add(xpath);
                                }
                                else if (!Enumerable.Contains<string>((IEnumerable<string>)renderedItems, xpath) && (xmlNode2.Attributes["Code09"] != null || xmlNode2.Attributes["Code10"] != null))
                                {
                                    if (xmlNode2.Attributes["Description"] != null)
                                    {
                                        this.FormatElement(xmlNode2.Name, xmlNode2.Attributes["Description"].Value, Enumerable.ToList<string>(Enumerable.SelectMany<KeyValuePair<string, string>, string>((IEnumerable<KeyValuePair<string, string>>)keyValuePairList, (Func<KeyValuePair<string, string>, IEnumerable<string>>)(kvp => (IEnumerable<string>)new string[2]
                                        {
                      kvp.Key,
                      kvp.Value
                                        }))));
                                        renderedItems.Add(xpath);
                                    }
                                }
                                // Reached when the node's control type is a group box, or when the
                                // Value attribute fails the IsNullOrEmtpy test in
                                // ContentSourceUtil, so this branch can also follow the branches
                                // above.
                                if (xmlNode2.Attributes[FieldConstants.ControlType]?.Value == ControlTypes.PrmGroupBox || ContentSourceUtil.IsNullOrEmtpy(xmlAttribute1))
                                {
                                    // The Field's inner XML may begin with text. Cutting at the
                                    // first '<' lets XElement.Parse start at the child element
                                    // whose ControlsToPrint and TextOnly attributes shape the
                                    // dynamic id.
                                    int startIndex = node2.InnerXml.IndexOf('<');
                                    int num = startIndex < 0 ? 0 : startIndex;
                                    XElement xelement = XElement.Parse(node2.InnerXml.Substring(num));
                                    string str = xelement.Attribute(FieldConstants.ControlsToPrint)?.Value;
                                    // True only when TextOnly reads "true", compared without
                                    // regard to case.
                                    bool isTextOnly = xelement.Attribute(FieldConstants.TextOnly)?.Value.ToLower() == true.ToString().ToLower();

                                    string generatedDynamicId = ContentSourceUtil.GenerateGroupBoxDynamicId(str, isTextOnly) ?? string.Empty;
                                    string key1 = xmlNode2.Name + FieldConstants.ButtonValue;
                                    // The render key is the xpath followed by
                                    // FieldConstants.ButtonValue, plus "." and the id when one is
                                    // generated. The same group box can therefore be written once
                                    // per distinct ControlsToPrint and TextOnly combination.
                                    string item = string.IsNullOrEmpty(generatedDynamicId) ? xpath + FieldConstants.ButtonValue : xpath + FieldConstants.ButtonValue + "." + generatedDynamicId;
                                    if (!Enumerable.Contains<string>((IEnumerable<string>)renderedItems, item))
                                    {
                                        XmlAttribute xmlAttribute2 = xmlNode2.Attributes[FieldConstants.Checked];
                                        XmlAttribute xmlAttribute3 = xmlNode2.Attributes[FieldConstants.Label];
                                        // Group boxes are passed whole to the mapper. The
                                        // dynamicId value and the generated id are appended after
                                        // the flattened pairs as one more pair.
                                        if (ContentSourceUtil.IsControlType(xmlNode2, ControlTypes.PrmGroupBox) || ContentSourceUtil.IsGroupBox(xmlElement))
                                        {
                                            GroupBoxDto mapToGroupBoxStructure = _groupBoxMapper.Map(xmlInformationDto);
                                            List<string> list = Enumerable.ToList<string>(Enumerable.SelectMany<KeyValuePair<string, string>, string>((IEnumerable<KeyValuePair<string, string>>)keyValuePairList, (Func<KeyValuePair<string, string>, IEnumerable<string>>)(kvp => (IEnumerable<string>)new string[2]
                                            {
                        kvp.Key,
                        kvp.Value
                                            })));
                                            list.AddRange((IEnumerable<string>)new List<string>()
                                            {
                        dynamicId,
                        generatedDynamicId
                                            });
                                            this.FormatElement(key1, mapToGroupBoxStructure?.ToString() ?? string.Empty, list);
                                            renderedItems.Add(item);
                                        }
                                        else
                                        {
                                            // Any other node without a usable Value is written
                                            // only when it has both Checked and Label attributes,
                                            // with the label text as the value.
                                            if (xmlAttribute2 != null && xmlAttribute3 != null)
                                            {
                                                this.FormatElement(key1, xmlAttribute3.InnerText, Enumerable.ToList<string>(Enumerable.SelectMany<KeyValuePair<string, string>, string>((IEnumerable<KeyValuePair<string, string>>)keyValuePairList, (Func<KeyValuePair<string, string>, IEnumerable<string>>)(kvp => (IEnumerable<string>)new string[2]
                                                {
                         kvp.Key,
                         kvp.Value
                                                }))));
                                                renderedItems.Add(item);
                                            }
                                        }
                                    }
                                }
                                // Radio button fields take the option name from the last
                                // dot-separated segment of the Field's inner text. For example,
                                // "Note.Sex.Male" gives "Male" and the render key "Tag/Sex.Male".
                                if (xmlNode1.Attributes[ControlTypes.RadioButton]?.Value != null)
                                {
                                    string[] strArray = node2.InnerText.Split(new char[1]
                                    {
                    '.'
                                    });
                                    if (strArray.Length != 0)
                                    {
                                        int index = strArray.Length - 1;
                                        string str = strArray[index];
                                        string key1 = xpath + "." + str;
                                        if (!Enumerable.Contains<string>((IEnumerable<string>)renderedItems, key1))
                                        {
                                            // The option counts as checked only when the node's
                                            // Checked attribute equals the trimmed option name.
                                            // The label is passed only for the checked option, and
                                            // other options get an empty value.
                                            string input = xmlNode2.Attributes[FieldConstants.Checked]?.Value;
                                            bool isChecked = input != null && input == str.Trim();
                                            string value = isChecked ? xmlNode2.Attributes[FieldConstants.Label]?.Value : string.Empty;
                                            customVisitFormatter.FormatRadioButton(str, isChecked, value, keyValuePairList);
                                            renderedItems.Add(key1);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

/*
 * Fills template text fields from an XML data tree and then builds the document's index links.
 * ProcessField gives each field the next running ID. It then either hands the field to a mapper
 * type named in the field, or finds the child element of rootObject named by the field and sends
 * it to a table, list, collection or single-value insert. Fields with no single matching element
 * fall through to derived tables, refer-to data, fax flags and finally InsertDefault. InsertField
 * picks how one element is written, first from the element's own attributes and then from layout
 * markers in the raw field name. BuildIndex works on index requests and target lists held on the
 * instance, so it is meant to run after the fields are filled.
 */
#nullable enable
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Image' is unsupported on: 'android'...
#pragma warning disable CA1416 // This call site is reachable on all platforms. 'Image' is unsupported on: 'ios', 'maccatalyst'
#pragma warning disable CA1416 // Validate platform compatibility
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Framework.Activation;
using FrameworkBO.Util.DataFormatters.ContentSourceUtils;
using cyviRix.Framework.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.Prm.BusinessObject;
using log4net;
using Microsoft.Ink;
using Neo.Core;
using TXTextControl;

namespace FrameworkBO.FormattingTemplates
{
    public partial class TemplateInterpreter
    {
        /// <summary>
        /// Returns after the first branch that handles the field, so the order of the checks sets
        /// their priority: mapper type, matched element, derived table, refer-to, fax flag, then
        /// default text.
        /// </summary>
        private void ProcessField(TXTextControlUtil.FieldInfo field, XElement rootObject, ITextControl textControl, ObjectContext context, HeaderFooterCollection hfs)
        {
            // A permanent rendering-provider signature field with Signature="Complete" is skipped
            // on a Visit whose Complete attribute reads false in any letter case, so it keeps its
            // template text and gets no ID.
            if (field.Name == "RenderingProviderPermanentSignature" && cyviRix.Framework.Xml.XUtil.GetAttributeValue(field.Parameters, "Signature") == "Complete" && rootObject.Name == "Visit")
            {
                if (cyviRix.Framework.Xml.XUtil.GetAttributeValue(rootObject, "Complete")?.ToString().ToLower() == "false")
                {
                    return;
                }
            }
            try
            {
                // Every field that gets past the signature check takes the current running ID; if
                // the assignment throws, the field shows an error text and the method stops
                // without advancing the counter.
                field.ID = lastFieldID;
            }
            catch (Exception ex)
            {
                field.Text = "Internal error prevented populating this field";
                Logging.LogMessage(Logging.MyAppLogger, "TemplateInterpreter:  Error setting field ID on field: " + field.Text + ex.Message);
                return;
            }
            // The counter advances only after a successful assignment, so the IDs given out stay
            // consecutive.
            lastFieldID += 1;

            if (string.IsNullOrEmpty(field.Name))
            {
                return;
            }

            // Mapped Frameworks
            if (!string.IsNullOrEmpty(field.MapAQN))
            {
                // A field that names a mapper type in MapAQN is filled entirely by that instance,
                // and none of the XML lookup below runs.
                var contentFieldMapper = TypeResolver.CreateInstance<IContentFieldMapper>(field.MapAQN);
                contentFieldMapper.MapToField(textControl, hfs, field, rootObject, context, this.uiParameters);
                return;
            }

            // A fresh FieldInfo parses the field so its name can be read; an empty parsed name
            // leaves the field untouched, although it has already used an ID.
            var fieldInfo = new TXTextControlUtil.FieldInfo(field);
            string nodeName = fieldInfo.Name;
            if (string.IsNullOrEmpty(nodeName))
            {
                return;
            }

            // Only the last dotted segment is looked up, with spaces turned into underscores
            // because XML element names cannot hold spaces; for example "Patient.Home Phone" looks
            // for Home_Phone.
            var nameParts = nodeName.Split('.');
            nodeName = nameParts[nameParts.Length - 1];
            nodeName = nodeName.Replace(" ", "_");

            // Candidates are direct children of rootObject only, not deeper descendants.
            var elements = rootObject.Elements(nodeName).ToList();
            // A dynamic id parameter narrows the candidates to elements whose attribute of the
            // same name has the same value; a group box without one gets an id generated from its
            // parameters so it can still match.
            var fieldDynamicId = XUtil.GetAttributeValue(field.Parameters, _dynamicId);
            if (string.IsNullOrEmpty(fieldDynamicId) && cyviRix.Framework.Xml.XUtil.GetAttributeValue(field.Parameters, FieldConstants.Layout) == ControlTypes.GroupBox)
            {
                // Generate the DynamicId for GroupBoxes
                fieldDynamicId = ContentSourceUtil.GenerateGroupBoxDynamicId(field.Parameters);
            }
            if (!string.IsNullOrEmpty(fieldDynamicId))
            {
                // When the id matches nothing the list becomes empty, and the field goes on to the
                // later branches instead of using an unfiltered element.
                elements = elements.Where(e => e.Attribute(_dynamicId)?.Value == fieldDynamicId).ToList();
            }
            XElement? element = null;
            // With several candidates, one is picked by a filter Guid for filtered medication
            // history fields, or by an xpath parameter for the others; if nothing is picked,
            // element stays null and the count is above one, so the matched-element block below is
            // skipped.
            if (elements.Count > 1)
            {
                // Determine what to display (well at least the first one, possibly for merging into a file, etc)
                if ( field.Name.EndsWith("FilteredMedicationHistory"))
                {
                    // The Guid is read only when ListTable is EditListFilter; in every other case
                    // it stays empty and no element is picked.
                    var guid = Guid.Empty;
                    if (cyviRix.Framework.Xml.XUtil.GetAttributeValue(field.Parameters, "ListTable") == "EditListFilter")
                    {
                        guid = cyviRix.Framework.Xml.XUtil.GetAttributeValue<Guid>(field.Parameters, "Guid");
                    }

                    if (guid != Guid.Empty)
                    {
                        foreach (var item in elements)
                        {
                            // The first element whose ForFilterUid equals the field's Guid is
                            // used.
                            if (XUtil.HasAttribute(item, "ForFilterUid") && guid == cyviRix.Framework.Xml.XUtil.GetAttributeValue<Guid>(item, "ForFilterUid"))
                            {
                                element = item;
                                break;
                            }
                        }
                    }
                    
                }
                else
                {
                    var xpath = cyviRix.Framework.Xml.XUtil.GetAttributeValue(field.Parameters, "xpath");
                    if (!string.IsNullOrEmpty(xpath))
                    {
                        foreach (var item in elements)
                        {
                            // The double negative is a plain equality test: the first element
                            // whose Xpath attribute equals the field's xpath parameter is used.
                            if (XUtil.HasAttribute(item, "Xpath") && !(xpath != cyviRix.Framework.Xml.XUtil.GetAttributeValue(item, "Xpath")))
                            {
                                element = item;
                                break;
                            }
                        }
                    }
                }

            }

            // Entered with exactly one candidate or with one picked above; a lone candidate is
            // used directly.
            if (elements.Count == 1 || element != null)
            {
                if (element == null)
                {
                    element = elements.FirstOrDefault();
                }
                if (element != null)
                {
                    // DataField names a child to descend into, but only when the element has
                    // children; if that child is missing, the name with the Layout value appended
                    // is tried, for example DataField Vitals with Layout Table looks for
                    // VitalsTable. If neither exists, the outer element stays in use.
                    string typeAttributeName = XUtil.GetAttributeValue(field.Parameters, "DataField");
                    if (!string.IsNullOrEmpty(typeAttributeName))
                    {
                        // h27123
                        var dataFieldElement = element.Element(typeAttributeName);
                        if (element.HasElements)
                        {
                            if (dataFieldElement != null)
                            {
                                element = dataFieldElement;
                            }
                            else
                            {
                                string layoutAttr = XUtil.GetAttributeValue(field.Parameters, "Layout");
                                if (!string.IsNullOrEmpty(layoutAttr))
                                {
                                    dataFieldElement = element.Element(typeAttributeName + layoutAttr);
                                    if (dataFieldElement != null)
                                    {
                                        element = dataFieldElement;
                                    }
                                }
                            }
                        }
                    }
                    // Type is read after any DataField descent, so the child's Type drives the
                    // layout choice.
                    string layout = XUtil.GetAttributeValue(element, "Type");
                    // A Table layout with child elements inserts one table, several tables, or,
                    // when there are no Table children, the element as a collection, flagged when
                    // its Type is Collection.
                    if (XUtil.GetAttributeValue(field.Parameters, "Layout") == "Table" && element.HasElements)
                    {
                        var tables = element.Elements("Table").ToArray();
                        if (tables != null && tables.Length == 1)
                        {
                            InsertTable(textControl, tables[0], field);
                            return;
                        }
                        if (tables != null && tables.Length > 1)
                        {
                            InsertTables(textControl, tables, field);
                            return;
                        }
                        InsertCollection(textControl, element, field, layout == "Collection");
                        return;
                    }
                    if (XUtil.GetAttributeValue(field.Parameters, "Layout") == "List" && element.HasElements)
                    {
                        InsertList(element, textControl, field);
                        return;
                    }
                    // These Type layouts are tested in this order and need child elements, except
                    // rtftextlist, which is inserted even for an empty element.
                    if (layout == "CaseModuleStructure" && element.HasElements)
                    {
                        InsertCaseModules(element, field, textControl);
                        return;
                    }
                    if (layout == "NamedList" && element.HasElements)
                    {
                        InsertNamedList(textControl, element, field);
                        return;
                    }
                    if (layout == "rtftextlist")
                    {
                        InsertRtfTextList(textControl, element, field);
                        return;
                    }
                    if (layout == "SignatureList" && element.HasElements)
                    {
                        InsertSignatureList(textControl, element, field);
                        return;
                    }
                    // Any element not claimed by a layout above is written as a single value.
                    InsertField(element, field, textControl);
                    return;
                }
                else
                {
                    InsertDefault(field, textControl);
                    return;
                }
            }

            // Reached when no single element was found. A DerivedTable builds rows from all root
            // children named by DerivedDataNode, and its type attribute name is cut from the raw
            // parameter text rather than read as an attribute.
            if (cyviRix.Framework.Xml.XUtil.GetAttributeValue(field.Parameters, "Layout") == "DerivedTable")
            {
                var typeAttributeName = IsolateFieldValue(field.Parameters.ToString(), "DerivedAttributeTypeName");
                ProcessDerivedTableNodes(rootObject, field, textControl, typeAttributeName);
                return;
            }

            // ReferTo fields read the child element named exactly like the field, inside the first
            // refer-to node's child whose ReferToGuid equals receipientProviderUid; without such a
            // child the default text is used, and ignoreReferTo turns the lookup off.
            if (field.Name.StartsWith("ReferTo") && !ignoreReferTo && referToNodes != null)
            {
                // A negative referToCount is reset to zero here and is not otherwise read in this
                // method.
                if (referToCount < 0)
                {
                    referToCount = 0;
                }
                XElement? toVisitNode = null;
                XElement? visitNode = referToNodes.FirstOrDefault();
                if (visitNode != null)
                {
                    if (visitNode.HasElements)
                    {
                        foreach (var item in visitNode.Elements())
                        {
                            Guid refToProviderUid = XUtil.GetAttributeValue<Guid>(item, "ReferToGuid");
                            if (refToProviderUid == receipientProviderUid)
                            {
                                toVisitNode = item;
                                break;
                            }
                        }
                    }
                }
                XElement? node = null;
                if (toVisitNode != null)
                {
                    node = toVisitNode.Elements(field.Name).FirstOrDefault();
                }

                if (node != null)
                {
                    this.InsertField(node, field, textControl);
                }
                else
                {
                    InsertDefault(field, textControl);
                }
                return;
            }

            // A fax field only raises its matching flag for later use and still receives the
            // default text below.
            if (this.faxFieldNames.Contains(field.Name))
            {
                if (field.Name.Equals("FaxToReferringProvider"))
                {
                    faxToReferringProvider = true;
                }
                else if (field.Name.Equals("FaxToReferralProvider"))
                {
                    faxToReferralProvider = true;
                }
                else if (field.Name.Equals("FaxToPatient"))
                {
                    faxToPatient = true;
                }
                else if (field.Name.Equals("FaxToPrimaryCareProvider"))
                {
                    faxToPrimaryCareProvider = true;
                }

            }

            InsertDefault(field, textControl);
        }


        /// <summary>
        /// Renders one template per row element into a scratch control of the same runtime type as
        /// the target, then appends the whole result once; nothing happens unless DerivedDataNode
        /// is set and DefaultTemplateGuid is not empty.
        /// </summary>
        private void ProcessDerivedTableNodes(XElement rootObject, TextField field, ITextControl textControl, string typeAttributeName)
        {
            TXTextControlUtil.FieldInfo fieldInfo = new TXTextControlUtil.FieldInfo(field);
            string? nameOfDerivedElement = XUtil.GetAttributeValue(fieldInfo.Parameters, "DerivedDataNode");
            Guid defaultTemplateUid = XUtil.GetAttributeValue<Guid>(fieldInfo.Parameters, "DefaultTemplateGuid");
            if (!string.IsNullOrEmpty(nameOfDerivedElement) && defaultTemplateUid != Guid.Empty)
            {
                // determine rows and collect data
                IEnumerable<XElement> rows = rootObject.Elements(nameOfDerivedElement);
                // The map turns a row's type value into a template Guid; a type missing from the
                // map uses the default template.
                Dictionary<string, Guid> typeToRowMappings = PrepareTypeMapping(fieldInfo.Parameters, defaultTemplateUid);

                // setup for page count change
                int originalPageCount = -1;
                int newPagesFirstPos = 0;

                // template fragment
                using (ITextControl newTemplateFragment = (ITextControl)Activator.CreateInstance(textControl.GetType()))
                {
                    // The scratch control must be created before templates are inserted into it,
                    // and the using block disposes it once its content has been saved and
                    // appended.
                    newTemplateFragment.Create();
                    // generate for each row
                    foreach (XElement dataNode in rows)
                    {
                        // if first time through set page count detection variables
                        if (originalPageCount == -1)
                        {
                            originalPageCount = textControl.Pages;
                            // The start position is stored two characters before the field start
                            // and passed to CleanupAfterTemplateInsert together with the original
                            // page count.
                            newPagesFirstPos = field.Start - 2;
                        }

                        // find template
                        string nodeType = XUtil.GetAttributeValue(dataNode, typeAttributeName);
                        // The lookup uses the row's value for the attribute named by
                        // typeAttributeName.
                        if (typeToRowMappings.ContainsKey(nodeType))
                        {
                            InsertTemplateUsingDerivedXml(newTemplateFragment, field, typeToRowMappings[nodeType], dataNode);
                        }
                        else
                        {
                            InsertTemplateUsingDerivedXml(newTemplateFragment, field, defaultTemplateUid, dataNode);
                        }
                    }
                    // All rows are saved together in the internal Unicode format and appended in
                    // one step, with paragraph merging prevented so the first appended paragraph
                    // is not joined to the control's last one.
                    newTemplateFragment.Save(out byte[] genTemplateBytes, BinaryStreamType.InternalUnicodeFormat);
                    textControl.Append(genTemplateBytes, BinaryStreamType.InternalUnicodeFormat, AppendSettings.PreventParagraphMerge);
                    // A one-character selection is then placed past the field start by the length
                    // of the generated text.
                    textControl.Select(field.Start + newTemplateFragment.Text.Length, 1);
                }

                if (originalPageCount != -1)
                {
                    CleanupAfterTemplateInsert(textControl, originalPageCount, newPagesFirstPos);
                }
            }
        }

        /// <summary>
        /// Cuts a quoted value out of raw text by position: it skips the key plus two characters,
        /// the equals sign and opening quote, and reads up to the next double quote. For example,
        /// in DerivedAttributeTypeName="Kind" it returns Kind. It returns an empty string when the
        /// key is absent, sits at index 0, or has no closing quote.
        /// </summary>
        private string IsolateFieldValue(string input, string desired)
        {
            string value = "";
            if (input.Contains(desired))
            {
                int start = input.IndexOf(desired);
                if (start > 0)
                {
                    start = start + desired.Length + 2;
                    int stop = input.IndexOf("\"", start);
                    if (stop > 0)
                    {
                        value = input.Substring(start, stop - start);
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// With ExpectedTypes, parses a comma list of type;guid entries in which anything after a +
        /// in the Guid part is dropped and a bare type maps to the default template; for example
        /// "Lab;G+x,Note" maps Lab to G and Note to the default. Entries with more than one
        /// semicolon are skipped. A repeated type or a malformed Guid throws, since Dictionary.Add
        /// and the Guid parser reject them.
        /// </summary>
        private Dictionary<string, Guid> PrepareTypeMapping(XElement eField, Guid defaultTemplateUid)
        {
            Dictionary<string, Guid> mappedTypes = new Dictionary<string, Guid>();
            string? expectedTypes = XUtil.GetAttributeValue(eField, "ExpectedTypes");
            if (!string.IsNullOrEmpty(expectedTypes))
            {
                string[] types = expectedTypes.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (types.Length > 0)
                {
                    foreach (var mapping in types)
                    {
                        string[] map = mapping.Split(new char[] { ';' });
                        if (map.Length == 2)
                        {
                            string[] templateParts = map[1].Split(new char[] { '+' });
                            if (templateParts.Length > 0)
                            {
                                mappedTypes.Add(map[0], new Guid(templateParts[0]));
                            }
                        }
                        else if (map.Length == 1)
                        {
                            mappedTypes.Add(map[0], defaultTemplateUid);
                        }
                    }
                }
            }
            else
            {
                // Without ExpectedTypes, each attribute whose name ends in Guid maps its name
                // minus those four letters to its value, or to the default when empty, so
                // DefaultTemplateGuid itself adds a DefaultTemplate entry.
                foreach (var item in eField.Attributes())
                {
                    if (item.Name.LocalName.EndsWith("Guid"))
                    {
                        if (string.IsNullOrEmpty(item.Value))
                        {
                            mappedTypes.Add(item.Name.LocalName.Substring(0, item.Name.LocalName.Length - 4), defaultTemplateUid);
                        }
                        else
                        {
                            mappedTypes.Add(item.Name.LocalName.Substring(0, item.Name.LocalName.Length - 4), Guid.Parse(item.Value));
                        }
                    }

                }
            }



            return mappedTypes;
        }

        /// <summary>
        /// Reads optional template settings: AssessmentFormUid goes into the assessmentFormUid
        /// field, which TryParse sets to Guid.Empty when the text is not a Guid, and the Top and
        /// Bottom margins are each applied only when their attribute is present.
        /// </summary>
        private void SetupTemplateParameters(XElement parms, ITextControl textControl)
        {
            // Assessment
            var elementGuid = parms.Element("AssessmentFormUid");
            if (elementGuid != null)
            {
                bool success = Guid.TryParse(elementGuid.Value, out assessmentFormUid);
            }

            // margins
            var elementMargin = parms.Element("Margins");
            if (elementMargin != null)
            {
                if (XUtil.HasAttribute(elementMargin, "Top"))
                {
                    textControl.PageMargins.Top = XUtil.GetAttributeValue<double>(elementMargin, "Top");
                }
                if (XUtil.HasAttribute(elementMargin, "Bottom"))
                {
                    textControl.PageMargins.Bottom = XUtil.GetAttributeValue<double>(elementMargin, "Bottom");
                }
            }
        }

        /// <summary>
        /// Runs in three passes: it places each pending target and links to it, then adds an index
        /// link for each filled field that has an index request, then colours every document link
        /// blue and underlines it. It returns at once when there are no index requests and no
        /// targets.
        /// </summary>
        private void BuildIndex(ITextControl textControl, XElement rootObject, string contentSource)
        {
            if (indexRequests.Count == 0 && targetFieldIds.Count == 0)
            {
                return;
            }
            // Now complete the indexes
            if (targetFieldIds.Count > 0)
            {
                List<int> completedTargets = new List<int>();
                // targetFieldIds, hyperlinkText, targetText and linkLocation are parallel lists
                // read with the same index i.
                for (int i = 0; i < targetFieldIds.Count; ++i)
                {
                    TextField baselineField = textControl.TextFields.GetItem(targetFieldIds[i]);
                    // The target goes where the link text, with trailing spaces trimmed, is first
                    // found case-sensitively from the baseline field's start.
                    int startPosition = textControl.Find(hyperlinkText[i].TrimEnd(), baselineField.Start, FindOptions.MatchCase);
                    textControl.InputPosition = new InputPosition(startPosition);
                    DocumentTarget newTarget = new DocumentTarget(targetText[i]);
                    // DocumentTargets.Add returns false at a position where it adds nothing, so
                    // the input position moves forward one character at a time until the target is
                    // added.
                    while (!textControl.DocumentTargets.Add(newTarget))
                    {
                        textControl.InputPosition = new InputPosition(textControl.InputPosition.TextPosition + 1);
                    }
                    textControl.InputPosition = new InputPosition(linkLocation[i]);
                    DocumentLink newLink = new DocumentLink(hyperlinkText[i], newTarget);
                    textControl.DocumentLinks.Add(newLink);
                    completedTargets.Add(targetFieldIds[i]);
                }
                // Completed ids are removed after the loop so the list is not changed while it is
                // being indexed.
                foreach (int index in completedTargets)
                {
                    targetFieldIds.Remove(index);
                }
            }

            foreach (TextField field in textControl.TextFields)
            {
                if (!string.IsNullOrWhiteSpace(field.Name))
                {
                    var fieldInfo = new TXTextControlUtil.FieldInfo(field);
                    var nodeName = fieldInfo.Name;
                    string indexName;
                    // A field name already in [[...]] form is the index key; any other field is
                    // keyed as [[contentSource.nodeName]], for example [[Visit.Allergies]] for
                    // content source Visit and node Allergies.
                    if (field.Name.StartsWith("[["))
                    {
                        indexName = field.Name;
                    }
                    else
                    {
                        indexName = "[[" + contentSource + "." + nodeName + "]]";
                    }
                    // Only fields whose text no longer shows the key and is not blank get an
                    // entry, and each request is removed once served, so a key is indexed at most
                    // once.
                    if (!indexName.Equals(field.Text) && indexRequests.ContainsKey(indexName))
                    {
                        if (field.Text.Trim().Length > 0)
                        {
                            // Add in any preceed tags
                            string beforeIndex = "";
                            string fieldName = field.Name;
                            // The link label comes from PreceedText, or else SucceedText, in the
                            // field name, read from 13 characters past the key start: the key is
                            // 12 characters long, plus the opening quote.
                            int position = fieldName.IndexOf("PreceedText=");
                            if (position >= 0)
                            {
                                position = position + 13;
                                int position2 = fieldName.IndexOf("\"", position);
                                if (position2 > position)
                                {
                                    beforeIndex = fieldName.Substring(position, position2 - position);
                                }
                            }
                            if (beforeIndex.Length < 1)
                            {
                                position = fieldName.IndexOf("SucceedText=");
                                if (position >= 0)
                                {
                                    position = position + 13;
                                    int position2 = fieldName.IndexOf("\"", position);
                                    if (position2 > position)
                                    {
                                        beforeIndex = fieldName.Substring(position, position2 - position);
                                    }
                                }
                            }
                            // Without either label the node name is used, minus a trailing Table
                            // or Collection; for example AllergyTable gives Allergy.
                            if (beforeIndex.Length < 1)
                            {
                                // come up with something
                                beforeIndex = nodeName;
                                if (nodeName.EndsWith("Table"))
                                {
                                    beforeIndex = nodeName.Substring(0, nodeName.Length - 5);
                                }
                                else if (nodeName.EndsWith("Collection"))
                                {
                                    beforeIndex = nodeName.Substring(0, nodeName.Length - 10);
                                }
                            }
                            beforeIndex = beforeIndex + "\n";


                            // Add in links for index elements
                            textControl.Select(field.Start - 1, 0);
                            // A target named after the field is placed just before the field, and
                            // its link is written at linksOffset plus linksLength, instance state
                            // that grows by the label length and by one per link, so the next link
                            // follows this one.
                            DocumentTarget indexTarget = new DocumentTarget(field.Name);
                            textControl.DocumentTargets.Add(indexTarget);
                            textControl.InputPosition = new InputPosition(linksOffset + linksLength);
                            linksLength = linksLength + beforeIndex.Length;
                            DocumentLink indexLink = new DocumentLink(beforeIndex, indexTarget);
                            textControl.DocumentLinks.Add(indexLink);
                            linksOffset = linksOffset + 1;
                            indexRequests.Remove(indexName);
                        }
                    }
                }
            }

            // Every link in the control is styled, including those added in the first pass, with
            // the selection starting one character before link.Start.
            foreach (DocumentLink link in textControl.DocumentLinks)
            {
                textControl.Selection.Start = link.Start - 1;
                textControl.Selection.Length = link.Length;
                textControl.Selection.ForeColor = System.Drawing.Color.Blue;
                textControl.Selection.Underline = FontUnderlineStyle.Single | FontUnderlineStyle.Words;
            }
        }


        /// <summary>
        /// Writes one data element into a field. Encoded content (RTF, ink graphic notes, images or
        /// clipboard bitmaps), binary attachments and HTML are inserted whole. Otherwise, layout
        /// markers found as raw substrings of field.Name pick a sub-node, formatted list or text,
        /// QR code, checkbox, mapped value, radio buttons, procedure units, hyperlink or plain
        /// text, and InsertDefault is used when there is nothing to show.
        /// </summary>
        private void InsertField(XElement node, TextField field, ITextControl textControl)
        {
            XAttribute? isEncoded = node.Attribute("Encoded");
            XAttribute? isFile = node.Attribute("BinaryFile");
            XAttribute? isHTML = node.Attribute("HTML");
            XElement? eList = node.Element("FormattedList");
            XElement? eText = node.Element("FormattedText");
            XElement? eTable = node.Element("Tables");
            XAttribute? graphicNoteUid = node.Attribute("GraphicNoteUid");
            XAttribute? selectedGuid = node.Attribute("SelectedGuid");
            XAttribute? mappedValue = node.Attribute("MappedValue");
            XAttribute? hyperLink = node.Attribute(HYPERLINK);
            // Encoded content is written over a one-character selection two before field.Start,
            // and the field's own text is cleared afterward.
            if (isEncoded != null && isEncoded.Value.ToLower() == "true")
            {
                XAttribute? eFormat = node.Attribute("Format");
                string format = "";
                if (eFormat != null)
                {
                    format = eFormat.Value.ToLower();
                }
                // h5383
                if (format == "rtf")
                {
                    textControl.Select(field.Start - 2, 1);
                    if (graphicNoteUid == null)
                    {
                        string rtf = node.Value;
                        // RTF that holds a BitmapSize marker is rebuilt for the current DPI, but
                        // only when both DPI values are known.
                        if (rtf.Contains("BitmapSize:") && (uiParameters.xDPI != 0 && uiParameters.yDPI != 0))
                        {
                            rtf = RtfHelper.RecreateMetaFile8(rtf, uiParameters.xDPI, uiParameters.yDPI, localContext);
                        }
                        textControl.Selection.Load(rtf, StringStreamType.RichTextFormat);
                    }
                    else
                    {
                        // With a graphic note Uid, the ink bytes, the note Guid and any leading
                        // RTF are pulled from the value; the note is found through localContext,
                        // combined with the ink into one image and loaded as RTF after the leading
                        // RTF. If extraction fails, nothing is inserted.
                        byte[] ink = null;
                        Guid guid = Guid.Empty;
                        string embeddedValueData = null;
                        if (cyviRix.Framework.RTF.RTF.GetInkFromRtf(node.Value, ref ink, ref guid, ref embeddedValueData))
                        {
                            // h5383 - Use the client ObjectContext instance here...
                            ListGraphicNote graphicNote = new ListGraphicNoteFactory(localContext).FindObject(guid);
                            using (System.Drawing.Image combined = CombineImageAndInk(null, graphicNote, ink))
                            {
                                string rtfValue = ImageToRTFString(combined);
                                if (embeddedValueData != null && embeddedValueData.Length > 0)
                                {
                                    textControl.Selection.Load(embeddedValueData+rtfValue, StringStreamType.RichTextFormat);
                                }
                                else
                                {
                                    textControl.Selection.Load(rtfValue, StringStreamType.RichTextFormat); 
                                }
                            }
                        }
                    }
                }
                else if (format == "image" || format == "bitmap" || format == "ink")
                {
                    // image, bitmap and ink formats are turned into a picture placed in the field,
                    // with the Annotate attribute passed along when present.
                    textControl.Select(field.Start - 2, 1);
                    TextToImageIntoField(node.Value, format, node.Attribute("Annotate")?.Value , textControl, field);
                }

                else
                {
                    if (format == "image" || format == "bitmap" || format == "ink")
                    {
                        textControl.Select(field.Start - 2, 1);
                        TextToImageIntoField(node.Value, format, node.Attribute("Annotate")?.Value, textControl, field);
                    }

                    // Every other format goes through the clipboard: on failure the field shows an
                    // error text with the time and keeps it; a bitmap is pasted over the field,
                    // other data is pasted as it is, and no paste happens on a server text
                    // control.
                    bool bSuccess = ByteArrayToClipboard(node.Value, InkClipboardFormats.Bitmap, format);
                    if (!bSuccess)
                    {
                        field.Text = "Unable to render ink.  Call Support.  Error posted to Client Log.  " + DateTime.Now.ToLongTimeString();
                        return;
                    }
                    // The bitmap check decides between pasting over the field's exact range and a
                    // plain paste at the current position.
                    IDataObject data = Clipboard.GetDataObject();
                    if (data.GetDataPresent(DataFormats.Bitmap))
                    {
                        textControl.Select(field.Start, field.Length);
                        try
                        {
                            if (!textControl.IsServerTextControl)
                            {
                                textControl.Paste(ClipboardFormat.Bitmap);
                            }
                        }
                        catch (Exception)
                        {
                            Logging.LogMessage(Logging.MyAppLogger, "TemplateInterpreter:  clipboard failure.");
                        }
                    }
                    else
                    {
                        if (!textControl.IsServerTextControl)
                        {
                            textControl.Paste();
                        }
                    }
                }
                field.Text = string.Empty;
                return;
            }
            // Binary file content is handled only on AttachmentContent elements.
            if (isFile != null && isFile.Value.ToLower() == "true" && node.Name == "AttachmentContent")
            {
                InsertAttachmentContent(node, field, textControl);
                return;
            }
            if (isHTML != null && isHTML.Value.ToLower() == "true")
            {
                InsertHTMLContent(node, field, textControl);
                return;
            }
            // full name = PatientName.FirstName
            if (field.Name.Contains("SubNode=\""))
            {
                // SubNode="X" in the field name selects child X, and 9 is the length of SubNode="
                // itself; a missing child gives the default text, while an element with no
                // children leaves the field unchanged.
                int index = field.Name.IndexOf("SubNode=\"") + 9;
                int pos = field.Name.IndexOf("\"", index);
                if (node.HasElements)
                {
                    string value = field.Name.Substring(index, pos - index);
                    // h14406 pattern.  Move the format out of the data and into the template.
                    var subNode = node.Element(value);
                    if (subNode != null)
                    {
                        PrepareFieldText(textControl, field, subNode);
                    }
                    else
                    {
                        InsertDefault(field, textControl);
                    }
                }
            }
            else if (field.Name.Contains("Layout=\"List\"") && eList != null)
            {
                PrepareFieldText(textControl, field, eList);
            }
            else
            {
                // A Text layout prefers FormattedText; otherwise List/Item values are joined with
                // "; ", for example A; B; C, and the element itself is used when there is no list
                // or no items.
                if (field.Name.Contains("Layout=\"Text\""))
                {
                    if (eText != null)
                    {
                        PrepareFieldText(textControl, field, eText);
                    }
                    else
                    {
                        var element = node.Element("List");
                        if (element != null)
                        {
                            var items = element.Elements("Item");
                            if (items != null && items.Count() > 0)
                            {
                                var strBuf = new System.Text.StringBuilder();
                                foreach (var item in items)
                                {
                                    if (strBuf.Length > 0)
                                    {
                                        strBuf.Append("; ");
                                    }

                                    strBuf.Append(item.Value);
                                }
                                PrepareFieldText(textControl, field, strBuf.ToString());
                            }
                            else
                            {
                                PrepareFieldText(textControl, field, node);
                            }
                        }
                        else
                        {
                            PrepareFieldText(textControl, field, node);
                        }
                    }
                }
                else if (field.Name.Contains(LayoutTypeQRCode))
                {
                    // QR code fields are handed to the formatting service together with the whole
                    // element.
                    this._txTextControlFormattingService.InsertQRCode(textControl, field, node);
                }
                else if (field.Name.Contains("BusinessObjectType") && field.Name.Contains("Guid"))
                {
                    if (field.Name.Contains("Layout=\"CheckedBox\""))
                    {
                        PrepareCheckBoxText(textControl, field, selectedGuid);
                    }
                    else if (field.Name.Contains("Layout=\"Mapped\""))
                    {
                        if (mappedValue != null)
                        {
                            PrepareMappedFieldText(textControl, field, mappedValue);
                        }
                        else
                        {
                            InsertDefault(field, textControl);
                        }
                    }
                }
                else
                {
                    // The remaining fields are tried in order: unmapped checkbox or mapped layout,
                    // radio-button group box, ControlProcedureUnits, hyperlink attribute,
                    // non-empty value, then default.
                    if (field.Name.Contains("Layout=\"CheckedBox\"") || field.Name.Contains("Layout=\"Mapped\""))
                    {
                        PrepareUnmappedCheckboxText(textControl, field, node);
                    }
                    else if (field.Name.Contains("Layout=\"GroupBox\"") && field.Name.Contains("ControlsToPrint=\"RadioButton\""))
                    {
                        PrepareUnmappedRadioButtonText(textControl, field, node);
                    }
                    else if (field.Name == "ControlProcedureUnits")
                    {
                        PrepareControlProcedureUnits(textControl, field, node);
                    }
                    else if (!string.IsNullOrEmpty(hyperLink?.Value))
                    {
                        PrepareHyperLink(textControl, field, node);
                    }
                    else if (node != null && node.Value != null && !string.IsNullOrEmpty(node.Value))
                    {
                        PrepareFieldText(textControl, field, node);
                    }
                    else
                    {
                        InsertDefault(field, textControl);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the element's text as XML and, when its first node is ControlProcedureUnits,
        /// passes the FindTextControl value, the NumericUpDown value and a non-empty note in
        /// parentheses, each with a leading space, to SetFieldText in that order, between the
        /// preceding and succeeding border texts.
        /// </summary>
        private void PrepareControlProcedureUnits(ITextControl textControl, TextField field, XElement node)
        {
            var tFieldInfo = new TXTextControlUtil.FieldInfo(field);

            InsertBorderText(BorderTextType.Preceed, tFieldInfo, textControl);

            var subNode = XUtil.TryParse(node.Value);
            if (((XElement?)subNode.FirstNode)?.Name.LocalName == "ControlProcedureUnits")
            {
                var element = subNode.Element("FindTextControl");
                if (element != null)
                {
                    SetFieldText(textControl, field, $" {XUtil.GetAttributeValue(element, "Value")}");
                }

                element = subNode.Element("NumericUpDown");
                if (element != null)
                {
                    SetFieldText(textControl, field, $" {XUtil.GetAttributeValue(element, "Value")}");
                }

                element = subNode.Element("Note");
                if (element != null)
                {
                    var note = XUtil.GetAttributeValue(element, "Value");
                    if (!string.IsNullOrEmpty(note))
                    {
                        SetFieldText(textControl, field, $" ({note})");
                    }
                }
            }

            InsertBorderText(BorderTextType.Succeed, tFieldInfo, textControl);
        }

        /// <summary>
        /// The field's characters are selected so the formatting service inserts the hyperlink,
        /// showing the element text and pointing at the HYPERLINK attribute, over that selection.
        /// </summary>
        private void PrepareHyperLink(ITextControl textControl, TextField field, XElement node)
        {
            string nodeText = node.Value;
            string? hyperLink = node.Attribute(HYPERLINK)?.Value;
            textControl.Select(field.Start, field.Length);
            this._txTextControlFormattingService.InsertHyperLink(textControl, nodeText, hyperLink);
        }

        /// <summary>
        /// Writes one element's value between its border texts, formatted by FormatString.
        /// </summary>
        private void PrepareFieldText(ITextControl textControl, TextField field, XElement node)
        {
            var tFieldInfo = new TXTextControlUtil.FieldInfo(field);
            // A value equal to SuppressIf, ignoring case, writes nothing, not even the border
            // texts.
            if (string.Compare(node.Value, XUtil.GetAttributeValue(tFieldInfo.Parameters, "SuppressIf"), true) == 0)
            {
                // don't show SuppressIf matched values
                return;
            }
            InsertBorderText(BorderTextType.Preceed, tFieldInfo, textControl);
            string format = XUtil.GetAttributeValue(tFieldInfo.Parameters, "FormatString");
            if (string.IsNullOrEmpty(format))
            {
                // Brute-force:  h15474
                string value;
                if (node.Descendants().Any())
                {
                    // For <Name><First>Ann</First><Last Format="x">Lee</Last></Name> the value is
                    // Ann; when every descendant carries Format, the whole trimmed text is used.
                    value = node.Descendants().FirstOrDefault(x => x.Attribute("Format") == null)?.Value ?? node.Value.TrimEnd();
                }
                else
                {
                    value = node.Value.TrimEnd();
                }

                SetFieldText(textControl, field, value);
            }
            else if (format.StartsWith("F"))
            {
                // decimal.Parse throws on a value that is not a number; with F2, 3.456 becomes
                // 3.46 in the current culture's notation.
                decimal decimalValue = decimal.Parse(node.Value);
                SetFieldText(textControl, field, decimalValue.ToString(format));
            }
            else if (format.StartsWith("M/d"))
            {
                DateTime dateValue;
                // Only yyyy-MM-dd values are reformatted; a date in any other shape writes no
                // value, though both border texts still appear.
                if (DateTime.TryParseExact(node.Value, "yyyy-MM-dd", null, System.Globalization.DateTimeStyles.None, out dateValue))
                {
                    SetFieldText(textControl, field, dateValue.ToString(format));
                }
            }
            else
            {
                SetFieldText(textControl, field, node.Value);
            }

            InsertBorderText(BorderTextType.Succeed, tFieldInfo, textControl);
        }
    }
}

/*
 * Writes parts of a patient's formatted result page as XML through the shared `writer`, using
 * `FormatElement` for leaf elements. It covers result tracking taken from each observation order's
 * content-source XML, patient cases (pregnancy cases are broken into their named modules),
 * problem-style history tables, and paragraphs of ordered and performed services. The methods
 * share instance state: `writer`, `objectContext`, `patientUid`, `rpnOptions`, `requestingUserUid`
 * and the access-grant lists. The access-remark helpers write an attribute on whatever element is
 * currently open. Callers must therefore invoke them after a start tag and before any child
 * content, because an XmlWriter refuses attributes once content has been written.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Neo.Core;
using cyviRix.FrameworkBO;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Service;
using cyviRix.Framework.CustomAttributes;
using Neo.Database;
using Neo.Framework;


namespace cyviRix.FrameworkBO.Util
{
	/// <summary>
	/// This class merges with the editors to provide English
	/// text for the formatted result page
	/// </summary>
    public partial class EnglishTextFormatter : SecuredSyncTask
    {
        /// <summary>
        /// Get the Result Tracking info 
        /// </summary>
        private void GetResultTrackingInfo()
        {
            // Get the ObservationOrders
            FetchSpecification spec = new FetchSpecification(typeof(ObservationOrder));
            // The fetch is limited to orders of the patient held in the shared `patientUid` field,
            // so one call covers every order of that patient.
            spec.Qualifier = Qualifier.Format("PatientUid={0}", patientUid);
            // The loaded mark for ObservationOrder is cleared right before a fetch that uses the
            // LoadIfNotFound rule, so the context no longer records that type as loaded when the
            // query runs.
            objectContext.UnMarkAsLoaded(typeof(ObservationOrder));
            // GetObjects returns a non-generic result, so it is cast to the typed list; the -1
            // argument is passed through unchanged.
            IEntityObjectList<ObservationOrder> orderList = (IEntityObjectList<ObservationOrder>)
                objectContext.GetObjects(spec, false, GetObjectsRules.LoadIfNotFound, -1);

            // A null or empty order list writes nothing at all, not even an empty wrapper element.
            if (orderList != null && orderList.Count > 0)
            {
                // Sort by date, in case a user is exporting RPN data, the newest test
                // results will be on the bottom of the list.
                orderList.Sort("OrderDateTime", SortDirection.Ascending);

                // One builder serves every order; it is reset with `Length = 0` before each Remark
                // is built, so no text carries over between orders.
                StringBuilder sb = new StringBuilder();
                foreach (ObservationOrder order in orderList)
                {
                    // The null test comes first so ResultStatusID is never read on a DB-null row.
                    // Orders with a status below 7 are skipped: a status of 6 is dropped and 7 is
                    // written.
                    if (order.IsDBNullValue("ResultStatusID") || order.ResultStatusID < 7)
                        continue;

                    // Get the contentSource
                    XmlDocument contentSourceDocument = GetContentSourceDocument("Results Tracking Standard Data", order.ObservationOrderUid);
                    // Orders with no content source are skipped before any element is opened, so
                    // the output stays balanced.
                    if (contentSourceDocument == null)
                        continue;

                    // The content must have a PatientResults root, otherwise the order is skipped.
                    XmlNode contentSourceNode = contentSourceDocument.SelectSingleNode("PatientResults");
                    if (contentSourceNode == null)
                        continue;

                    // Write out the ResultTracking info
                    writer.WriteStartElement(UnPublishedFields.PatientResultTracking.ToString());
                    // All attributes of PatientResultTracking are written here, before the
                    // attachment and observation child elements. Once child content exists, the
                    // writer rejects further attributes.
                    writer.WriteAttributeString("OrderUid", order.ObservationOrderUid.ToString());
                    XmlNode node = contentSourceNode.SelectSingleNode("Description");
                    if (node != null)
                        writer.WriteAttributeString("Description", node.InnerText);

                    // Get the Remark: Order Provider and Own Notes
                    sb.Length = 0;
                    // Remark joins the ordering provider name and the notes with ": ". For
                    // example, "Provider A" plus "Fasting" gives "Provider A: Fasting", notes
                    // alone give "Fasting", and with neither present no Remark attribute is
                    // written.
                    node = contentSourceNode.SelectSingleNode("OrderingProviderNames/OrderingProviderFullName");
                    if (node != null)
                        sb.Append(node.InnerText);
                    node = contentSourceNode.SelectSingleNode("Notes");
                    if (node != null)
                    {
                        if (sb.Length > 0)
                            sb.Append(": ");
                        sb.Append(node.InnerText);
                    }
                    if (sb.Length > 0)
                        writer.WriteAttributeString("Remark", sb.ToString());

                    // Get the LinkDate
                    node = contentSourceNode.SelectSingleNode("OrderDate/MonthDayYear");
                    // LinkDate is always written; if OrderDate/MonthDayYear is missing, the
                    // literal "No Order Date" is used instead.
                    if (node != null)
                        writer.WriteAttributeString("LinkDate", node.InnerText);
                    else
                        writer.WriteAttributeString("LinkDate", "No Order Date");

                    node = contentSourceNode.SelectSingleNode("RelatedProcedure");
                    if (node != null)
                        writer.WriteAttributeString("Procedure", node.InnerText);

                    node = contentSourceNode.SelectSingleNode("Laboratory");
                    if (node != null)
                        writer.WriteAttributeString("Laboratory", node.InnerText);

                    node = contentSourceNode.SelectSingleNode("Template");
                    if (node != null)
                        writer.WriteAttributeString("Template", node.InnerText);

                    node = contentSourceNode.SelectSingleNode("AttachmentType");
                    if (node != null)
                        writer.WriteAttributeString("AttachmentType", node.InnerText);

                    // The same provider node used for Remark is read again so it also appears on
                    // its own as OrderProvider; Notes is likewise repeated as its own attribute
                    // below.
                    node = contentSourceNode.SelectSingleNode("OrderingProviderNames/OrderingProviderFullName");
                    if (node != null)
                        writer.WriteAttributeString("OrderProvider", node.InnerText);
                    node = contentSourceNode.SelectSingleNode("ApprovingProviderNames/ApprovingProviderFullName");
                    if (node != null)
                        writer.WriteAttributeString("ApproveProvider", node.InnerText);

                    node = contentSourceNode.SelectSingleNode("ApprovedDate/MonthDayYear");
                    if (node != null)
                        writer.WriteAttributeString("ApproveDate", node.InnerText);

                    node = contentSourceNode.SelectSingleNode("Notes");
                    if (node != null)
                        writer.WriteAttributeString("Notes", node.InnerText);
                    node = contentSourceNode.SelectSingleNode("ResultsRating");
                    if (node != null)
                        writer.WriteAttributeString("Results", node.InnerText);

                    node = contentSourceNode.SelectSingleNode("ResultedDateTime/MonthDayYear");
                    if (node != null)
                        writer.WriteAttributeString("ResultDateTime", node.InnerText);
                    
                    node = contentSourceNode.SelectSingleNode("CollectedDateTime/MonthDayYear");
                    if (node != null)
                        writer.WriteAttributeString("CollectedDateTime", node.InnerText);
                    
                    node = contentSourceNode.SelectSingleNode("ReceivedDateTime/MonthDayYear");
                    if (node != null)
                        writer.WriteAttributeString("ReceivedDateTime", node.InnerText);

                    node = contentSourceNode.SelectSingleNode("PerformedDateTime/MonthDayYear");
                    if (node != null)
                        writer.WriteAttributeString("PerformedDateTime", node.InnerText);

                    // Get the Attachments
                    XmlNodeList attachmentList = contentSourceNode.SelectNodes("AttachmentGroupUid");
                    // The group UID starts as Guid.Empty, so the first AttachmentGroupUid with any
                    // other value opens a new group element.
                    Guid groupUid = Guid.Empty;
                    // Tracks whether an AttachmentGroup element is currently open, so it can be
                    // closed when the next group starts or after the loop ends.
                    bool GroupWritten = false;
                    // Holds flat name/value pairs (name at even index, value at the following odd
                    // index) for FormatElement. The list is reused for observation rows later,
                    // which is why it is cleared there.
                    List<string> attrList = new List<string>();
                    foreach (XmlNode groupUidNode in attachmentList)
                    {
                        // new Guid(string) throws FormatException when the node text is not a GUID
                        // string, which aborts the whole method.
                        Guid newGroupUid = new Guid(groupUidNode.InnerText);

                        XmlNode nextNode;

                        // To save time, we assume the Attachments are written in group order
                        if (newGroupUid != groupUid)
                        {
                            // A new group UID first closes the previous group element, if any, and
                            // then opens a fresh one, so groups never nest.
                            groupUid = newGroupUid;
                            if (GroupWritten)
                                writer.WriteEndElement();

                            GroupWritten = true;
                            writer.WriteStartElement(UnPublishedFields.AttachmentGroup.ToString());
                            writer.WriteAttributeString("Uid", groupUid.ToString());

                            // Walks forward over sibling nodes named AttachmentGroup*, copying the
                            // group name into LinkName and the last-modified MonthDayYear into
                            // LinkDate. The walk leaves nextNode on the first sibling that is not
                            // a group field.
                            nextNode = groupUidNode.NextSibling;
                            while (nextNode != null && nextNode.Name.StartsWith("AttachmentGroup"))
                            {
                                // Stopping at the next AttachmentGroupUid keeps that group's
                                // fields from being attributed to the current group.
                                if (nextNode.Name == "AttachmentGroupUid")
                                    break;
                                if (nextNode.Name == "AttachmentGroupName")
                                    writer.WriteAttributeString("LinkName", nextNode.InnerText);
                                else if (nextNode.Name == "AttachmentGroupLastModifiedDate")
                                {
                                    node = nextNode.SelectSingleNode("MonthDayYear");
                                    if (node != null)
                                        writer.WriteAttributeString("LinkDate", node.InnerText);
                                }
                                nextNode = nextNode.NextSibling;
                            }
                        }
                        else
                        {
                            // A repeated group UID means the group element is still open, so only
                            // the group-field siblings are skipped to reach the attachment that
                            // follows.
                            nextNode = groupUidNode.NextSibling;
                            while (nextNode != null && nextNode.Name.StartsWith("AttachmentGroup"))
                            {
                                nextNode = nextNode.NextSibling;
                            }
                        }

                        // The content is a flat sibling sequence: AttachmentGroupUid,
                        // AttachmentGroup* fields, AttachmentUid, Attachment* fields. An
                        // attachment is written only when an AttachmentUid directly follows the
                        // group fields.
                        if (nextNode != null && nextNode.Name == "AttachmentUid")
                        {
                            // Any pending pairs are flushed as an Attachment element before a new
                            // attachment's pairs are started.
                            if (attrList.Count > 0)
                                FormatElement(UnPublishedFields.Attachment.ToString(), "", attrList);
                            attrList.Clear();

                            attrList.Add("Uid");
                            attrList.Add(nextNode.InnerText);
                            XmlNode attachmentNode;
                            // Collects the attachment's LinkType from the following Attachment*
                            // siblings. Because "AttachmentGroup" also starts with "Attachment",
                            // the inner check is needed to stop at the next group's fields.
                            for (attachmentNode = nextNode.NextSibling; attachmentNode != null && attachmentNode.Name.StartsWith("Attachment"); attachmentNode = attachmentNode.NextSibling)
                            {
                                if (attachmentNode.Name.StartsWith("AttachmentGroup"))
                                    break;
                                if (attachmentNode.Name == "AttachmentType")
                                {
                                    attrList.Add("LinkType");
                                    attrList.Add(attachmentNode.InnerText);
                                }
                            }
                            // The attachment is written inside the currently open AttachmentGroup
                            // element, and the list is cleared so the flushes at the top of the
                            // loop and after it find nothing left over.
                            if (attrList.Count > 0)
                            {
                                FormatElement(UnPublishedFields.Attachment.ToString(), "", attrList);
                                attrList.Clear();
                            }

                        }
                    }
                    // The last group element is closed here, after flushing any remaining
                    // attachment pairs, so the group stays balanced.
                    if (GroupWritten)
                    {
                        if (attrList.Count > 0)
                        {
                            FormatElement(UnPublishedFields.Attachment.ToString(), "", attrList);
                        }
                        writer.WriteEndElement();
                    }

                    // Get the Observation Values
                    XmlNodeList observationNodeList = contentSourceNode.SelectNodes("Observations/Table/Row");
                    // The ObservationValues wrapper is written only when at least one Row exists.
                    if (observationNodeList != null && observationNodeList.Count > 0)
                    {
                        writer.WriteStartElement(UnPublishedFields.ObservationValues.ToString());
                        foreach (XmlNode observationNode in observationNodeList)
                        {
                            XmlNodeList colList = observationNode.SelectNodes("Column");
                            // Rows without exactly seven columns are skipped silently. The column
                            // positions are fixed: name, value, measurement, abnormal flag code,
                            // lower limit, upper limit, notes.
                            if (colList != null && colList.Count == 7)
                            {
                                // Clears pairs left over from attachment handling before this
                                // row's pairs are built.
                                attrList.Clear();
                                string value = colList[0].InnerText.Trim();
                                // Blank columns are left out rather than written as empty
                                // attributes. For example, a row of "Glucose", "95", "mg/dL", "",
                                // "70", "99", "" yields five pairs: Name, Value, Measurement,
                                // LowerLimit, UpperLimit.
                                if (value.Length > 0)
                                {
                                    attrList.Add("Name");
                                    attrList.Add(value);
                                }
                                value = colList[1].InnerText.Trim();
                                if (value.Length > 0)
                                {
                                    attrList.Add("Value");
                                    attrList.Add(value);
                                }
                                value = colList[2].InnerText.Trim();
                                if (value.Length > 0)
                                {
                                    attrList.Add("Measurement");
                                    attrList.Add(value);
                                }
                                value = colList[3].InnerText.Trim();
                                if (value.Length > 0)
                                {
                                    attrList.Add("AbnormalFlagCode");
                                    attrList.Add(value);
                                }
                                value = colList[4].InnerText.Trim();
                                if (value.Length > 0)
                                {
                                    attrList.Add("LowerLimit");
                                    attrList.Add(value);
                                }
                                value = colList[5].InnerText.Trim();
                                if (value.Length > 0)
                                {
                                    attrList.Add("UpperLimit");
                                    attrList.Add(value);
                                }
                                value = colList[6].InnerText.Trim();
                                if (value.Length > 0)
                                {
                                    attrList.Add("Notes");
                                    attrList.Add(value);
                                }
                                // A row whose seven columns are all blank produces no
                                // ObservationValue element.
                                if (attrList.Count > 0)
                                    FormatElement(UnPublishedFields.ObservationValue.ToString(), "", attrList);

                            }
                        }
                        // Closes the ObservationValues wrapper.
                        writer.WriteEndElement();
                    }
                    // Closes the PatientResultTracking element opened before the attributes, after
                    // its attachment and observation children.
                    writer.WriteEndElement(); // End the Patient Results Element
                }
            }
        }

        /// <summary>
        /// Get the Patient Case and Education Forms
        /// </summary>
        /// <param name="casesList">List of <code>PatientCase</code> to format</param>
        private void GetPatientCaseData(IEntityObjectList<PatientCase> casesList)
        {
            // Each case writes its own module element and optional education-forms element, in
            // list order.
            foreach (PatientCase patientCase in casesList)
            {
                // Obstetric cases are handed to the pregnancy path, which reads a different
                // content source and root, and the standard-data path is skipped for them.
                if (patientCase.CaseTypeUid == SystemGuid.OBCaseTypeUid)
                {
                    GetPregnancyCaseData(patientCase);
                    continue;
                }

                // Get the Case Standard Data and Education ContentSource
                XmlDocument contentSourceDocument = GetContentSourceDocument("Case Standard Data", patientCase.PatientCaseUid);

                // Write out the case name, type, dates
                XmlNode contentSourceNode = contentSourceDocument.SelectSingleNode("PatientCase");
                // A case whose content has no PatientCase root is skipped without writing
                // anything.
                if (contentSourceNode == null)
                    continue;
                // This element carries only attributes and is closed before the education forms,
                // so those forms become a following sibling rather than a child.
                writer.WriteStartElement(UnPublishedFields.PatientCaseModule.ToString());

                XmlAttribute attribute = contentSourceNode.Attributes["PatientCaseUid"];
                if (attribute != null)
                    writer.WriteAttributeString("ModuleUid", attribute.InnerText);

                // ChangeDate here holds the literal text "Patient Case", not a date.
                writer.WriteAttributeString("ChangeDate", "Patient Case");

                // The case name is written twice, once as Name and once as CaseName.
                XmlNode node = contentSourceNode.SelectSingleNode("CaseName");
                if (node != null)
                {
                    writer.WriteAttributeString("Name", node.InnerText);
                    writer.WriteAttributeString("CaseName", node.InnerText);
                }

                node = contentSourceNode.SelectSingleNode("CaseTypeName");
                if (node != null)
                    writer.WriteAttributeString("CaseType", node.InnerText);

                // Status is derived from the end date: non-blank text gives "Closed", while a
                // missing node or whitespace-only text (for example "  ") gives "Open".
                node = contentSourceNode.SelectSingleNode("CaseEndDate/Text");
                if (node != null && node.InnerText.Trim().Length > 0)
                    writer.WriteAttributeString("CaseStatus", "Closed");
                else
                    writer.WriteAttributeString("CaseStatus", "Open");

                writer.WriteEndElement();

                // Get the Patient Education
                node = contentSourceNode.SelectSingleNode("CaseEduForms");
                // The education forms are optional; their ChangeDate and ModuleUid are copied from
                // attributes of the CaseEduForms node.
                if (node != null)
                {
                    writer.WriteStartElement(UnPublishedFields.PatientCaseEduForms.ToString());

                    attribute = node.Attributes["ChangeDate"];
                    if (attribute != null)
                        writer.WriteAttributeString("ChangeDate", attribute.InnerText);

                    attribute = node.Attributes["ModuleUid"];
                    if (attribute != null)
                        writer.WriteAttributeString("ModuleUid", attribute.InnerText);

                    // The FormattedList text is passed whole as the element content through the
                    // two-argument FormatElement.
                    XmlNode list = node.SelectSingleNode("FormattedList");
                    if (list != null)
                        FormatElement(UnPublishedFields.PatientCaseEduForm.ToString(), list.InnerText);
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Get the data from a Pregnancy Case
        /// </summary>
        /// <param name="pregnancy">The Pregnancy case</param>
        private void GetPregnancyCaseData(PatientCase pregnancy)
        {
            // Get the Case Standard Data and Education ContentSource
            XmlDocument contentSourceDocument = GetContentSourceDocument("Pregnancy Case Standard Data", pregnancy.PatientCaseUid);
            // A pregnancy case with no content source writes nothing.
            if (contentSourceDocument == null)
                return;

            // Write out the case name, type, dates
            XmlNode contentSourceNode = contentSourceDocument.SelectSingleNode("PatientPregnancyCase");
            if (contentSourceNode == null)
                return;

            // Every CaseModule becomes one PatientCaseModule element, but only when it has both
            // Name and ModuleUid attributes; otherwise it is skipped entirely.
            XmlNodeList caseModuleNodes = contentSourceNode.SelectNodes("CaseModules/CaseModule");
            foreach (XmlNode moduleNode in caseModuleNodes)
            {
                XmlAttribute attribute = moduleNode.Attributes["Name"];
                if (attribute != null)
                {
                    XmlAttribute moduleAttribute = moduleNode.Attributes["ModuleUid"];
                    if (moduleAttribute != null)
                    {
                        writer.WriteStartElement(UnPublishedFields.PatientCaseModule.ToString());

                        // The module name is kept because it also selects which section helper
                        // adds child content below.
                        string moduleName = attribute.Value;
                        writer.WriteAttributeString("Name", moduleName);
                        writer.WriteAttributeString("ModuleUid", moduleAttribute.Value);

                        attribute = moduleNode.Attributes["CaseName"];
                        if (attribute != null)
                            writer.WriteAttributeString("CaseName", attribute.Value);

                        attribute = moduleNode.Attributes["ChangeDate"];
                        if (attribute != null)
                            writer.WriteAttributeString("ChangeDate", attribute.Value);

                        attribute = moduleNode.Attributes["CaseType"];
                        if (attribute != null)
                            writer.WriteAttributeString("CaseType", attribute.Value);

                        attribute = moduleNode.Attributes["CaseStatus"];
                        if (attribute != null)
                            writer.WriteAttributeString("CaseStatus", attribute.Value);

                        // Three module names add child content from sections under the case root
                        // (OtherInfo, FlowSheet, EstimatedDelivery). Any other name yields an
                        // element with attributes only.
                        if (moduleName == "Other Info")
                            GetOtherInfoData(contentSourceNode, moduleNode);
                        else if (moduleName == "Flow Sheet")
                            GetFlowSheetData(contentSourceNode, moduleNode);
                        else if (moduleName == "Estimated Delivery Date")
                            GetEDDData(contentSourceNode, moduleNode);

                        // The module element is closed only after the helper's child elements are
                        // written, so those children nest inside it.
                        writer.WriteEndElement();
                    }
                }
            }

            // Get the Patient Education
            XmlNode node = contentSourceNode.SelectSingleNode("CaseEduForms");
            // The education forms are written once, after all modules, in the same form as the
            // standard case path.
            if (node != null)
            {
                writer.WriteStartElement(UnPublishedFields.PatientCaseEduForms.ToString());

                XmlAttribute attribute = node.Attributes["ChangeDate"];
                if (attribute != null)
                    writer.WriteAttributeString("ChangeDate", attribute.InnerText);

                attribute = node.Attributes["ModuleUid"];
                if (attribute != null)
                    writer.WriteAttributeString("ModuleUid", attribute.InnerText);

                XmlNode list = node.SelectSingleNode("FormattedList");
                if (list != null)
                    FormatElement(UnPublishedFields.PatientCaseEduForm.ToString(), list.InnerText);
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Format the information in the "Other Info" section of a Pregnancy Case.
        /// </summary>
        /// <param name="caseNode">The Case node in the XML</param>
        /// <param name="moduleNode">The Module node in the XML</param>
        private void GetOtherInfoData(XmlNode caseNode, XmlNode moduleNode)
        {
            // Each OtherInfo list item becomes a TextLine element with its untrimmed text. A
            // missing section writes nothing.
            XmlNodeList itemNodes = caseNode.SelectNodes("OtherInfo/List/Item");
            if (itemNodes != null)
            {
                foreach (XmlNode itemNode in itemNodes)
                {
                    FormatElement("TextLine", itemNode.InnerText);
                }
            }
        }

        /// <summary>
        /// Format the information in the "Flow Sheet" section of a Pregnancy Case.
        /// </summary>
        /// <param name="caseNode">The Case node in the XML</param>
        /// <param name="moduleNode">The Module node in the XML</param>
        private void GetFlowSheetData(XmlNode caseNode, XmlNode moduleNode)
        {
            // All Header elements, each with optional Name and Width, are written before any Row,
            // so headers precede the data rows.
            XmlNodeList headerNodes = caseNode.SelectNodes("FlowSheet/Table/Header");
            foreach (XmlNode headerNode in headerNodes)
            {
                writer.WriteStartElement("Header");
                XmlAttribute attribute = headerNode.Attributes["Name"];
                if (attribute != null)
                    writer.WriteAttributeString("Name", attribute.Value);
                attribute = headerNode.Attributes["Width"];
                if (attribute != null)
                    writer.WriteAttributeString("Width", attribute.Value);
                writer.WriteEndElement();
            }
            // Each Row element gets one Column per source column, in order. Values are trimmed and
            // blank ones become a placeholder through FormatColumn.
            XmlNodeList rowNodes = caseNode.SelectNodes("FlowSheet/Table/Row");
            foreach (XmlNode rowNode in rowNodes)
            {
                writer.WriteStartElement("Row");
                XmlNodeList columnNodes = rowNode.SelectNodes("Column");
                foreach (XmlNode columnNode in columnNodes)
                {
                    FormatColumn(columnNode.InnerText.Trim());
                }
                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Format the information in the "Estimated Delivery Date" section of a Pregnancy Case.
        /// </summary>
        /// <param name="caseNode">The Case node in the XML</param>
        /// <param name="moduleNode">The Module node in the XML</param>
        private void GetEDDData(XmlNode caseNode, XmlNode moduleNode)
        {
            // Items are paired into two-column rows because the loop advances i twice per pass.
            // For example, 5 items give rows (0,1), (2,3) and (4), the last with a single column.
            XmlNodeList itemNodes = caseNode.SelectNodes("EstimatedDelivery/List/Item");
            for (int i = 0; i < itemNodes.Count; i++)
            {
                writer.WriteStartElement("Row");
                XmlNode itemNode = itemNodes[i];
                if (itemNode != null)
                    FormatColumn(itemNode.InnerText.Trim());

                // The second increment takes the partner item; together with the loop's own
                // increment, the next pass starts at the following pair.
                i++;
                // Guards an odd item count, so the final row holds only one column.
                if (i < itemNodes.Count)
                {
                    itemNode = itemNodes[i];
                    if (itemNode != null)
                        FormatColumn(itemNode.InnerText.Trim());
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// Format a column of data from a flowsheet.
        /// </summary>
        /// <param name="value">The value to format into the text</param>
        private void FormatColumn(string value)
        {
            // Null or empty values, including whitespace-only text that callers have already
            // trimmed, become "&nbsp;" so the cell is never empty.
            if (value == null || value.Length < 1)
            {
                FormatElement("Column", "&nbsp;");
                return;
            }
            FormatElement("Column", value);
        }

        /// <summary>
        /// Format the contents of PatientHistory node for Problems, Surgical, and Family
        /// </summary>
        /// <param name="patientHistoryNode">Contains the HistoryContent node</param>
        /// <param name="type">A string containing either "Problems", "Surgical", or "Family"</param>
        /// <param name="outerNode">The RPN outer node name</param>
        /// <param name="innerNode">THe RPN inner node name</param>
        private void GetPatientProblems(XmlNode patientHistoryNode, string type, string outerNode, string innerNode)
        {
            // Flat name/value pairs for FormatElement, cleared for each row.
            List<string> attrList = new List<string>();
            // The type string picks the child section, for example "Surgical/Table". With no such
            // table, nothing is written, not even the outer element.
            XmlNode problemTableNode = patientHistoryNode.SelectSingleNode(type + "/Table");
            if (problemTableNode != null)
            {
                writer.WriteStartElement(outerNode);
                // ChangeDate is the current date at formatting time, formatted as a short date for
                // the current culture, not a date taken from the history data.
                writer.WriteAttributeString("ChangeDate", DateTime.Now.ToShortDateString());
                XmlNodeList rowNodes = problemTableNode.SelectNodes("Row");
                // One builder is reused to build both the Diagnosis and the Timeframe values of
                // each row.
                StringBuilder timeframe = new StringBuilder();
                foreach (XmlNode rowNode in rowNodes)
                {
                    XmlNodeList columnNodes = rowNode.SelectNodes("Column");
                    attrList.Clear();
                    timeframe.Length = 0;
                    // XmlNodeList.Item returns null past the end of the list, so rows with fewer
                    // columns still produce an element. Diagnosis is column 0 and column 1 joined
                    // with one space, for example "A" and "B" gives "A B".
                    XmlNode cNode = columnNodes.Item(0);
                    if (cNode != null)
                        timeframe.Append(cNode.InnerText);
                    cNode = columnNodes.Item(1);
                    if (cNode != null)
                    {
                        if (timeframe.Length > 0)
                            timeframe.Append(" ");
                        timeframe.Append(cNode.InnerText);
                    }
                    attrList.Add("Diagnosis");
                    attrList.Add(timeframe.ToString());

                    // Timeframe is column 2 joined to column 3 with " - " only when column 3 is
                    // non-blank. For example, "start" and "end" gives "start - end", and "start"
                    // with a blank end gives "start".
                    timeframe.Length = 0;
                    cNode = columnNodes.Item(2);
                    if (cNode != null)
                        timeframe.Append(cNode.InnerText);
                    cNode = columnNodes.Item(3);
                    if (cNode != null && cNode.InnerText.Trim().Length > 0)
                    {
                        if (timeframe.Length > 0)
                            timeframe.Append(" - ");
                        timeframe.Append(cNode.InnerText);
                    }
                    attrList.Add("Timeframe");
                    attrList.Add(timeframe.ToString());


                    // Notes is written only when column 4 exists, and its text is kept even when
                    // empty.
                    cNode = columnNodes.Item(4);
                    if (cNode != null)
                    {
                        attrList.Add("Notes");
                        attrList.Add(cNode.InnerText);
                    }

                    // Active is "True" only when column 5 is exactly "Active" (case-sensitive and
                    // untrimmed); any other value or a missing column gives "False".
                    cNode = columnNodes.Item(5);
                    attrList.Add("Active");
                    if (cNode != null && cNode.InnerText == "Active")
                    {
                        attrList.Add("True");
                    }
                    else
                    {
                        attrList.Add("False");
                    }

                    // Every row element always carries Diagnosis, Timeframe and Active, with Notes
                    // added when present.
                    FormatElement(innerNode, "", attrList);
                }

                writer.WriteEndElement();
            }
        }

        /// <summary>
        /// This is called rather manually, meaning that someone had to put a special flag
        /// in the getting methods that denotes that the data was not returned in order
        /// to satisfy access control.  Therefore, adding this remark was the easiest way
        /// of denoting to the client that info was stripped out.
        /// </summary>
        /// <param name="patientHistoryList"></param>
        /// <param name="historyGroupUid"></param>
        private void AddFilteredByAccessPermissionRemark(IEntityObjectList<PatientHistory> patientHistoryList, Guid historyGroupUid)
        {
            // Writes at most one Remark attribute on the open element: the first history in the
            // given group whose visit the current user cannot access triggers it and ends the
            // scan. Histories with no visit are ignored.
            foreach (PatientHistory patientHistory in patientHistoryList)
            {
                if (patientHistory.HistoryGroupUid.Equals(historyGroupUid))
                {
                    if (patientHistory.Visit != null)
                    {
                        if (!DoesCurrentUserHaveAccessToVisit(patientHistory.Visit))
                        {
                            writer.WriteAttributeString("Remark", "FilteredByAccessPermission");
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// This is called rather manually, meaning that someone had to put a special flag
        /// in the getting methods that denotes that the data was not returned in order
        /// to satisfy access control.  Therefore, adding this remark was the easiest way
        /// of denoting to the client that info was stripped out.
        /// </summary>
        /// <param name="patientDXHistoryList"></param>
        /// <param name="patientHistoryList"></param>
        /// <param name="skipInactive"></param>
        private void AddFilteredByAccessPermissionRemark(IEntityObjectList<PatientProblemDiagnosisHistory> patientDXHistoryList, IEntityObjectList<PatientHistory> patientHistoryList, bool skipInactive)
        {
            // Checks diagnosis histories first and then medical-history-group entries; this flag
            // keeps the second phase from writing a second Remark attribute.
            bool isRemarkInserted = false;

            foreach (PatientProblemDiagnosisHistory history in patientDXHistoryList)
            {
                // With skipInactive set, inactive entries are ignored in both phases, so hidden
                // inactive data never triggers the remark.
                if (skipInactive && !history.IsActive)
                {
                    continue;
                }
                if (history.Visit != null)
                {
                    if (!DoesCurrentUserHaveAccessToVisit(history.Visit))
                    {
                        writer.WriteAttributeString("Remark", "FilteredByAccessPermission");
                        isRemarkInserted = true;
                        break;
                    }
                }
            }
            if (!isRemarkInserted) // Only need to insert it once, so if it has been inserted already based on the 
            {                     // data above, just exit
                foreach (PatientHistory patientHistory in patientHistoryList)
                {
                    if (patientHistory.HistoryGroupUid.Equals(SystemGuid.HistoryGroupMedicalHistory))
                    {
                        if (skipInactive && !patientHistory.IsActive)
                        {
                            continue;
                        }
                        if (patientHistory.Visit != null)
                        {
                            // In the second phase, a private-type visit is checked only when
                            // ShowPrivateVisits is on; visits of every other type are always
                            // checked.
                            if (!(patientHistory.Visit.VisitTypeUid == SystemGuid.VisitType_Private) || (rpnOptions.ShowPrivateVisits))
                            {
                                if (!DoesCurrentUserHaveAccessToVisit(patientHistory.Visit))
                                {
                                    writer.WriteAttributeString("Remark", "FilteredByAccessPermission");
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Determines whether or not the current user has access to the visit or not
        /// </summary>
        /// <param name="visit"></param>
        /// <returns></returns>
        private bool DoesCurrentUserHaveAccessToVisit(Visit visit)
        {
            // With the enforcement flag off, every visit counts as accessible.
            if (!ensureRequestingUserUidHasAccessToVisit)
            {
                return true;
            }

            bool result = true;
            // The grant lists are created lazily so the Contains checks below never run on null;
            // an empty list grants nothing.
            if (accessGrantedVisitUids == null)
            {
                accessGrantedVisitUids = new List<Guid>();
            }
            if (accessGrantedPatientUids == null)
            {
                accessGrantedPatientUids = new List<Guid>();
            }
            // An empty requesting user UID skips the check, so the result stays true.
            if (!requestingUserUid.Equals(Guid.Empty))
            {
                // A denied visit is still allowed when submittedPatientUid is in the
                // granted-patient list or the visit's UID is in the granted-visit list. For
                // example, a denied visit whose UID is in accessGrantedVisitUids returns true.
                if (!visit.DoesUserHaveAccessToVisit(requestingUserUid))
                {
                    result = false;  // So far, the user doesn't have access to this visit...  
                    // Now we look for if the submittedPatientUid or the visit had been approved in the past.
                    if (accessGrantedPatientUids.Contains(submittedPatientUid))
                    {
                        result = true;
                    }
                    else if (accessGrantedVisitUids.Contains(visit.VisitUid))
                    {
                        result = true;
                    }
                }
            }

            return result;

        }

        /// <summary>
        /// Gets Current and Completed Services to the output
        /// </summary>
        private void GetServicesHistoryInfo()
        {
            // Result-tracking view rows supply the CPT, description, order date and status used in
            // both service paragraphs.
            cyviRix.Prm.BusinessObject.ViewResultTrackingFactory viewResultTrackingFactory = new cyviRix.Prm.BusinessObject.ViewResultTrackingFactory(objectContext);

            FetchSpecification spec = new FetchSpecification();
            // Rows are sorted by CPT descending and then by order date descending, and list
            // entries follow this order.
            spec.SortOrderings = new PropertyComparer[] {
                     new PropertyComparer("CPT", SortDirection.Descending),    
                     new PropertyComparer("OrderDateTime", SortDirection.Descending)
                };

            spec.Qualifier = Qualifier.Format("PatientUid = {0}", patientUid);
            // One fetch serves both the ordered (SO) and performed (SP) sections.
            IEntityObjectList<cyviRix.Prm.BusinessObject.ViewResultTracking> viewResultTrackingEntities = viewResultTrackingFactory.Find(spec);

            // result tracking
            StringBuilder sb = new StringBuilder("");
            // Entries are collected here and cleared between the two sections.
            ArrayList resultStringList = new ArrayList();

            VisitFactory visitFactory = new VisitFactory(objectContext);
            // Caches the last visit loaded. It is refetched only when a row's VisitUid differs
            // from the cached one, and it persists across both sections.
            Visit visit = null;

            #region  Build out services I have ordered

            if (viewResultTrackingEntities != null && viewResultTrackingEntities.Count > 0)
            {
                foreach (cyviRix.Prm.BusinessObject.ViewResultTracking row in viewResultTrackingEntities)
                {
                    // Only rows of order type "SO" feed the ordered-services paragraph.
                    if (row.OrderType == "SO")
                    {
                        // Rows without a visit are always listed; only rows tied to a visit can be
                        // filtered by visit type.
                        if (!(row.VisitUid == Guid.Empty || row.VisitUid == null))
                        {
                            if (visit == null || visit.VisitUid != row.VisitUid)
                            {
                                visit = (Visit)visitFactory.FindObject(row.VisitUid);
                            }
                            // A row is skipped when its visit type is lab, private, refill or
                            // struck-out and the matching rpnOptions Show flag is off. Visits with
                            // an empty type are never filtered.
                            if (!(visit.VisitTypeUid == Guid.Empty || visit.VisitTypeUid == null) &&
                                 ((visit.VisitTypeUid == SystemGuid.VisitType_Lab && !rpnOptions.ShowLabVisits) ||
                                   (visit.VisitTypeUid == SystemGuid.VisitType_Private && !rpnOptions.ShowPrivateVisits) ||
                                   (visit.VisitTypeUid == SystemGuid.VisitType_Refill && !rpnOptions.ShowRefillVisits) ||
                                   (visit.VisitTypeUid == SystemGuid.VisitType_StrikeOut && !rpnOptions.ShowStruckOutVisits))
                               )
                            {
                                continue;
                            }
                        }
                        // Each entry starts with newlineInXml and reads "CPT--Description, ordered
                        // on: <short date>, current status: Status". For example, "X1--Panel,
                        // ordered on: …, current status: Complete".
                        resultStringList.Add(newlineInXml + row.CPT + "--" + row.Description +
                             ", ordered on: " + row.OrderDate.ToShortDateString() + ", current status: " + row.Status);
                    }
                }

                if (resultStringList.Count > 0)
                {
                    sb.Append("Overall, these services have been ordered:  ");
                    // The paragraph is written only when at least one row survived filtering, and
                    // it ends with a period and a "<newline/>" marker.
                    sb.Append(SemicolonSeparatedList(resultStringList) + ".<newline/>");
                    FormatElement(FieldNames.SOHistoryParagraph.ToString(), sb.ToString());
                }
            }

            #endregion

            #region  Procedures Performed

            if (viewResultTrackingEntities != null && viewResultTrackingEntities.Count > 0)
            {
                // The shared list and builder are reset so no ordered-services text leaks into the
                // performed paragraph.
                resultStringList.Clear();
                sb.Length = 0;

                foreach (cyviRix.Prm.BusinessObject.ViewResultTracking row in viewResultTrackingEntities)
                {
                    // Only rows of order type "SP" feed the performed paragraph, with the same
                    // visit filtering and entry format as the SO section.
                    if (row.OrderType == "SP")
                    {
                        if (!(row.VisitUid == Guid.Empty || row.VisitUid == null))
                        {
                            if (visit == null || visit.VisitUid != row.VisitUid)
                            {
                                visit = (Visit)visitFactory.FindObject(row.VisitUid);
                            }
                            if (!(visit.VisitTypeUid == Guid.Empty || visit.VisitTypeUid == null) &&
                                 ((visit.VisitTypeUid == SystemGuid.VisitType_Lab && !rpnOptions.ShowLabVisits) ||
                                   (visit.VisitTypeUid == SystemGuid.VisitType_Private && !rpnOptions.ShowPrivateVisits) ||
                                   (visit.VisitTypeUid == SystemGuid.VisitType_Refill && !rpnOptions.ShowRefillVisits) ||
                                   (visit.VisitTypeUid == SystemGuid.VisitType_StrikeOut && !rpnOptions.ShowStruckOutVisits))
                               )
                            {
                                continue;
                            }
                        }
                        resultStringList.Add(newlineInXml + row.CPT + "--" + row.Description +
                             ", ordered on: " + row.OrderDate.ToShortDateString() + ", current status: " + row.Status);
                    }
                }

                if (resultStringList.Count > 0)
                {
                    sb.Append("Overall, these services have been performed:  ");
                    sb.Append(SemicolonSeparatedList(resultStringList) + ".<newline/>");
                    FormatElement(FieldNames.SPHistoryParagraph.ToString(), sb.ToString());
                }
            }

            #endregion
        }

        /// <summary>
        /// Add in any plan-related data
        /// </summary>
        private void GetPlanInfo(XmlNode visitNode)
        {
            // Comments to Plan
            FormatCommentNode(visitNode, FieldNames.PlanComment.ToString(), FieldNames.PlanComment.ToString());

            // Patient Instructions
            FormatCommentNode(visitNode, FieldNames.PatientInstruction.ToString(), FieldNames.PatientInstruction.ToString());

            // Return Visit
            FormatElementFromNode(visitNode, FieldNames.ReturnVisitTime.ToString(), FieldNames.ReturnVisitTime.ToString());

            // Plan Paragraph
            FormatElementFromNode(visitNode, FieldNames.PlanParagraph.ToString(), FieldNames.PlanParagraph.ToString());

        }

        /// <summary>
        /// Gets the Visit Confidential information, if any, provided the request user (user who made the request BO_MedicalRecordBO)
        /// is the provider of the visit.
        /// </summary>
        private void GetVisitConfidentialInfo()
        {
            // Nothing is queried without a requesting user or when confidential comments are not
            // requested in rpnOptions.
            if (requestingUserUid.Equals(Guid.Empty) || !rpnOptions.IncludeConfidentialComments)
                return;

            // The stored procedure gets the requesting user and the current visitUid as bound
            // parameters, not as text concatenated into the command.
            DbObjectContextCommand cmd = new DbObjectContextCommand("exec IsUserAllowedAccess @UserUid, @VisitUid");
            cmd.AddParameter("@UserUid", requestingUserUid);
            cmd.AddParameter("@VisitUid", visitUid);
            // Unboxing to bool throws if the scalar comes back null or as a non-boolean value.
            bool isAllowed = (bool)objectContext.ExecuteScalar(cmd);
        }
    }
}

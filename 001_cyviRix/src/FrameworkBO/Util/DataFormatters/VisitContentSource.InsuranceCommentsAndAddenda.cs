/*
 * Renders a visit's account and primary-insurance details, comment and addendum histories,
 * plan-diagnosis history and attachment groups as XML for the visit content source. Insurance and
 * attachment output goes out as elements through FormatElement, FormatAddress and this.writer. The
 * comment methods read queues of five-item records (encoded text, plain text, modifier Guid,
 * modification date, struck-out flag) and either keep only the last record or write every record
 * as an RTF list. The addendum helpers return markup strings instead of writing them. Notes
 * fragments pass through TranslateXmlSpecialCharacters before they are parsed under a synthetic
 * AddendumNotes root.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;

using System.Windows.Forms;

using cyviRix.Prm.BusinessObject;
using Neo.Core;
using cyviRix.FrameworkBO.Services.Plan.Models;

namespace FrameworkBO.Util.DataFormatters
{
	public partial class VisitContentSource : ContentSourceBase 
	{
        /// <summary>
        /// Writes the account name, both balances, the latest period's classifications and the
        /// primary insurance payer, plan, address and phones.
        /// </summary>
        private void FormatInsuranceInfo()
        {
            // Nothing is written when the account fields are not needed, and the attribute list
            // below is then never built.
            if (!this.NeedsVisitAccountFields(null)) return;

            List<string> attrList = new List<string>();
            // Both checks are required: an empty uid or an unloaded Account skips every account
            // element, including the insurance block.
            if (this.visit.AccountUid != Guid.Empty && this.visit.Account != null)
            {
                Account account = this.visit.Account;
                this.FormatElement(VisitContentSource.FieldNames.VisitAccountName.ToString(), account.Name);
                // N2 gives two decimals with group separators in the current culture, so 1234.5
                // becomes "1,234.50" under an English culture.
                this.FormatElement(VisitContentSource.FieldNames.VisitAccountTotalBalance.ToString(), account.AccountBalanceAll.ToString("N2"));
                this.FormatElement(VisitContentSource.FieldNames.VisitAccountPatientBalance.ToString(), account.PersonBalanceAll.ToString("N2"));
                // Sorting by EffectiveDate descending puts the most recently effective period at
                // index 0, and only that period is used.
                var accountPeriodCollection = account.AccountPeriodAccount.GetSortedList("EffectiveDate", SortDirection.DESC);
                if (accountPeriodCollection != null && accountPeriodCollection.Count > 0)
                {
                    AccountPeriod accountPeriod = accountPeriodCollection[0];
                    // Each classification is written only when its uid is set and the referenced
                    // object is loaded; either one missing silently omits that element.
                    if (accountPeriod.AccountTypeUid != Guid.Empty && accountPeriod.AccountType != null)
                    {
                        this.FormatElement(VisitContentSource.FieldNames.VisitAccountType.ToString(), accountPeriod.AccountType.Name);
                    }
                    if (accountPeriod.FundTypeUid != Guid.Empty && accountPeriod.FundType != null)
                    {
                        this.FormatElement(VisitContentSource.FieldNames.VisitAccountFundType.ToString(), accountPeriod.FundType.Name);
                    }
                    if (accountPeriod.EligibilityFundUid != Guid.Empty && accountPeriod.EligibilityFund != null)
                    {
                        this.FormatElement(VisitContentSource.FieldNames.VisitAccountEligibilityFund.ToString(), accountPeriod.EligibilityFund.Name);
                    }
                    if (accountPeriod.RegionUid != Guid.Empty && accountPeriod.Region != null)
                    {
                        this.FormatElement(VisitContentSource.FieldNames.VisitAccountRegion.ToString(), accountPeriod.Region.Name);
                    }

                    //find primary 
                    foreach (AccountInsurance accountInsurance in accountPeriod.AccountInsuranceAccountPeriod)
                    {
                        // DisplayOrder 1 selects the primary insurance. The loop does not stop at
                        // the first match, so each insurance with DisplayOrder 1 writes its own
                        // set of elements.
                        if (accountInsurance.DisplayOrder == 1)
                        {
                            // This prefix is combined with suffixes, so the relationship element
                            // becomes VisitPatientPrimaryInsuranceSubscriberRelationship.
                            string elementName = "VisitPatientPrimaryInsurance";
                            if (accountInsurance.Relationship != null)
                            {
                                this.FormatElement(elementName + "SubscriberRelationship", accountInsurance.Relationship.Name);
                            }
                            PersonInsurancePlan personInsurancePlan = accountInsurance.PersonInsurancePlan;
                            // The payer block needs the whole chain of plan, insurance plan,
                            // carrier and carrier corporation; if any link is null, no payer,
                            // plan, address or phone element is written.
                            if (personInsurancePlan != null && personInsurancePlan.InsurancePlan != null
                                && personInsurancePlan.InsurancePlan.InsuranceCarrier != null && personInsurancePlan.InsurancePlan.InsuranceCarrier.Corporation != null)
                            {
                                // The list is reused, and clearing it keeps earlier pairs out. The
                                // same ICD10Payer and SelectedGuid name/value pairs are then
                                // attached to both VisitPayerName and the PayerPlan element.
                                attrList.Clear();
                                attrList.Add("ICD10Payer");
                                attrList.Add(this.ICD10Payer.ToString());
                                attrList.Add("SelectedGuid");
                                attrList.Add(personInsurancePlan.InsurancePlan.InsuranceCarrier.CorporationUid.ToString());
                                this.FormatElement("VisitPayerName", personInsurancePlan.InsurancePlan.InsuranceCarrier.Corporation.Name, attrList);
                                this.FormatElement("VisitPayerExternalId", personInsurancePlan.InsurancePlan.InsuranceCarrier.ExternalID);
                                this.FormatElement("InsurancePlanMemberID", personInsurancePlan.PlanMemberID);

                                if (personInsurancePlan.InsurancePlan.InsuranceCarrier.AccountTypeUid != Guid.Empty && personInsurancePlan.InsurancePlan.InsuranceCarrier.AccountType != null)
                                {
                                    // The carrier's account type is written by its ANSI code
                                    // rather than its name.
                                    this.FormatElement("VisitPayerInsuranceAccountType", personInsurancePlan.InsurancePlan.InsuranceCarrier.AccountType.ANSICode);
                                }
                                // The value joins carrier corporation name and plan name with a
                                // slash, for example "CarrierName/PlanName".
                                this.FormatElement(elementName + "PayerPlan", personInsurancePlan.InsurancePlan.InsuranceCarrier.Corporation.Name + "/" + personInsurancePlan.InsurancePlan.Name, attrList);
                                // UseCarrierAddress picks exactly one source: the carrier
                                // corporation's address or the plan's own address. If the chosen
                                // one is null, no address is written, even when the other source
                                // exists.
                                if (personInsurancePlan.InsurancePlan.UseCarrierAddress && personInsurancePlan.InsurancePlan.InsuranceCarrier.Corporation.Address != null)
                                {
                                    this.FormatAddress(elementName, personInsurancePlan.InsurancePlan.InsuranceCarrier.Corporation.Address);
                                }
                                else if (!personInsurancePlan.InsurancePlan.UseCarrierAddress && personInsurancePlan.InsurancePlan.Address != null)
                                {
                                    this.FormatAddress(elementName, personInsurancePlan.InsurancePlan.Address);
                                }
                                this.FormatInsurancePlanPhone(elementName, personInsurancePlan.InsurancePlan);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes each non-empty plan phone as its own element named by phone type, plus MainPhone
        /// for the first phone and an AllPhone summary of all of them.
        /// </summary>
        private void FormatInsurancePlanPhone(string typeName, InsurancePlan plan)
        {
            StringBuilder b = new StringBuilder();
            // MainPhone comes only from the first phone slot. If that slot is empty, no MainPhone
            // is written even when later slots have numbers.
            if (plan.Phone != null && plan.Phone.PhoneNumber != null && plan.Phone.PhoneNumber.Length > 0)
            {
                // MakeValidXMLName turns the phone type into a usable part of the element name.
                // Two phones with the same type produce two elements with the same name.
                this.FormatElement(typeName + MakeValidXMLName(plan.Phone.PhoneType) + "Phone", plan.Phone.PhoneNumber);
                this.FormatElement(typeName + "MainPhone", plan.Phone.PhoneNumber);
                // Each entry is followed by two spaces as a separator. For example, an Office
                // phone 123 and a Fax phone 456 build "Office: 123  Fax: 456".
                b.Append(plan.Phone.PhoneType + ": " + plan.Phone.PhoneNumber + "  ");
            }

            if (plan.Phone2 != null && plan.Phone2.PhoneNumber != null && plan.Phone2.PhoneNumber.Length > 0)
            {
                this.FormatElement(typeName + MakeValidXMLName(plan.Phone2.PhoneType) + "Phone", plan.Phone2.PhoneNumber);
                b.Append(plan.Phone2.PhoneType + ": " + plan.Phone2.PhoneNumber + "  ");
            }
            if (plan.Phone3 != null && plan.Phone3.PhoneNumber != null && plan.Phone3.PhoneNumber.Length > 0)
            {
                this.FormatElement(typeName + MakeValidXMLName(plan.Phone3.PhoneType) + "Phone", plan.Phone3.PhoneNumber);
                b.Append(plan.Phone3.PhoneType + ": " + plan.Phone3.PhoneNumber + "  ");
            }
            if (plan.Phone4 != null && plan.Phone4.PhoneNumber != null && plan.Phone4.PhoneNumber.Length > 0)
            {
                this.FormatElement(typeName + MakeValidXMLName(plan.Phone4.PhoneType) + "Phone", plan.Phone4.PhoneNumber);
                // The fourth phone has no trailing separator, and the Trim below removes any
                // separator left by the earlier slots.
                b.Append(plan.Phone4.PhoneType + ": " + plan.Phone4.PhoneNumber);
            }
            if (b.Length > 0)
            {
                this.FormatElement(typeName + "AllPhone", b.ToString().Trim());
            }
        }

        //we are removing all the comments down to the last one in the current implementation
        //so no additional processing is needed - we just write out the last comment
        private void ProcessCommentQueue(string elementName, Queue commentCrud)
        {
            // The queue holds flat five-item records in the order encoded text, plain text,
            // modifier, date, struck-out flag. An empty queue writes nothing.
            if (commentCrud.Count > 0)
            {
                string encodedComment;
                string comments;
                Guid modifiedBy;
                DateTime modifiedOn;
                bool struckOut;
                int numberOfElements = commentCrud.Count;
                int recordsToRemove = numberOfElements/5;
                // For 15 items, recordsToRemove is 3, so the loop discards two records and the
                // last record is then read below.
                for (int i = recordsToRemove; i > 1; i--)
                {
                    encodedComment = (string)commentCrud.Dequeue();
                    comments = (string)commentCrud.Dequeue();
                    modifiedBy = (Guid)commentCrud.Dequeue();
                    modifiedOn = (DateTime)commentCrud.Dequeue();
                    struckOut = (bool)commentCrud.Dequeue();
                }
                encodedComment = (string)commentCrud.Dequeue();
                comments = (string)commentCrud.Dequeue();
                modifiedBy = (Guid)commentCrud.Dequeue();
                modifiedOn = (DateTime)commentCrud.Dequeue();
                struckOut = (bool)commentCrud.Dequeue();

                // Only the last record's text is rendered. The modifier and date are replaced by
                // Guid.Empty and DateTime.MinValue, so no author information is passed.
                this.FormatRtfString( encodedComment, elementName, comments, Guid.Empty, DateTime.MinValue, false, null);
            }
        }

        /// <summary>
        /// Same record walk as the writing overload, but it returns the last record's encoded text
        /// instead of rendering it, and an empty string for an empty queue.
        /// </summary>
        private string ProcessCommentQueue(Queue commentCrud)
        {
            if (commentCrud.Count > 0)
            {
                string encodedComment;
                string comments;
                Guid modifiedBy;
                DateTime modifiedOn;
                bool struckOut;
                int numberOfElements = commentCrud.Count;
                int recordsToRemove = numberOfElements / 5;
                for (int i = recordsToRemove; i > 1; i--)
                {
                    encodedComment = (string)commentCrud.Dequeue();
                    comments = (string)commentCrud.Dequeue();
                    modifiedBy = (Guid)commentCrud.Dequeue();
                    modifiedOn = (DateTime)commentCrud.Dequeue();
                    struckOut = (bool)commentCrud.Dequeue();
                }
                encodedComment = (string)commentCrud.Dequeue();
                comments = (string)commentCrud.Dequeue();
                modifiedBy = (Guid)commentCrud.Dequeue();
                modifiedOn = (DateTime)commentCrud.Dequeue();
                struckOut = (bool)commentCrud.Dequeue();

                return encodedComment;
            }
            return "";
        }

        /// <summary>
        /// Builds a markup string for every included plan diagnosis whose Dpn data has a historical
        /// child. Each entry holds a bold diagnosis heading followed by its dated value snapshots
        /// in date order.
        /// </summary>
        private string ProcessPlanNOWAddendum()
        {
            StringBuilder sb = new StringBuilder();
            foreach (var plan in this.visitPlanDXs)
            {
                VisitPlanDiagnosis planDx = plan.Diagnosis;
                // Excluded, empty or XML-less diagnoses are skipped before any parsing.
                if (planDx.Exclude == false && !planDx.IsEmpty() && IsNotEmptyString(planDx.DataXML))
                {
                    bool hadHistory = false;
                    XmlDocument xmlDocument = new XmlDocument();
                    // LoadXml throws XmlException on malformed DataXML, and that exception is not
                    // caught here.
                    xmlDocument.LoadXml(planDx.DataXML);
                    // SelectSingleNode with a bare name matches only a top-level element named
                    // Dpn. Any other root leaves rootNode null and the diagnosis is skipped.
                    XmlNode rootNode = xmlDocument.SelectSingleNode("Dpn");
                    if (rootNode != null && rootNode.ChildNodes.Count > 0)
                    {
                        foreach (XmlNode node in rootNode.ChildNodes)
                        {
                            // One child named historical is enough to switch on the history
                            // output. After that, every child of Dpn, whatever its name, is read
                            // as a dated snapshot.
                            if (node.Name == "historical")
                            {
                                hadHistory = true;
                                break;
                            }
                        }

                        if (hadHistory)
                        {
                            // The diagnosis name comes from the visit diagnosis. A missing record
                            // or an empty name falls back to the "Not Otherwise Specified"
                            // heading.
                            VisitDiagnosis visitDx = new VisitDiagnosisFactory(this.objectContext).FindObject(planDx.VisitDiagnosisUid);
                            if (visitDx == null || string.IsNullOrEmpty(visitDx.Name))
                            {
                                sb.Append("<tab/><bold>Not Otherwise Specified</bold><newline/>");
                            }
                            else
                            {
                                sb.Append("<tab/><bold>" + visitDx.Name + "</bold><newline/>");
                            }
                            // Both lists are keyed by the same date, so the index lookups below
                            // stay aligned. SortedList orders keys ascending, and two children
                            // with an identical date make Add throw ArgumentException.
                            SortedList<DateTime, string> historicalsList = new SortedList<DateTime, string>();
                            SortedList<DateTime, string> modifiedUserUid = new SortedList<DateTime, string>();
                            //gather the historical values
                            foreach (XmlNode node in rootNode.ChildNodes)
                            {
                                XmlAttribute attrDate = node.Attributes["Date"];

                                DateTime valueDate = new DateTime();
                                try
                                {
                                    // DateTime.Parse uses the current culture. An unparsable date
                                    // appends an error message to the output and skips that child
                                    // without adding it to either list.
                                    valueDate = DateTime.Parse(attrDate.Value);
                                }
                                catch (FormatException fEx)
                                {
                                    sb.Append("Unable to parse history data:  " + fEx.Message);
                                    continue;
                                }
                                historicalsList.Add(valueDate, node.InnerXml);
                                modifiedUserUid.Add(valueDate, node.Attributes["UserUid"].Value); ;
                            }

                            //format them in a sortby date
                            string sectionHeaderString = "Initial Values<newline/>";
                            // Header choice by position: the last entry always gets "Final
                            // Values", the first gets "Initial Values" and the rest get
                            // "Intermediate Values". Three dates give Initial, Intermediate,
                            // Final; a single date gives only Final.
                            bool firstTime = true;
                            int count = 0;
                            foreach (DateTime k in historicalsList.Keys)
                            {
                                count++;
                                if (count == historicalsList.Keys.Count)
                                {
                                    sb.Append("Final Values<newline/>");
                                }
                                else
                                {
                                    sb.Append(sectionHeaderString);
                                }
                                // Each snapshot's inner XML is rendered to text by
                                // DpnTextFormatter with fixed option flags.
                                sb.Append(DpnTextFormatter.GetDynamicProcedureNote(historicalsList.Values[historicalsList.IndexOfKey(k)], false, true, true, false));

                                sb.Append(newlineInXml);
                                // Every snapshot after the first gets an author and date line
                                // built from the stored UserUid and its date key. The first
                                // snapshot never gets one.
                                if (!firstTime)
                                {
                                    sb.Append(this.FormatAddendumStrangeness(new Guid(modifiedUserUid.Values[modifiedUserUid.IndexOfKey(k)]), k));
                                    sb.Append(newlineInXml);
                                }
                                if (firstTime)
                                {
                                    sectionHeaderString = "Intermediate Values<newline/>";
                                    firstTime = false;
                                }
                                sb.Append(newlineInXml);
                            }
                        }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Compares two texts by their visible characters. Any argument starting with the RTF
        /// header is first converted to plain text through a RichTextBox, so RTF and plain forms of
        /// the same words compare equal.
        /// </summary>
        private bool SameText(string text1, string text2)
        {
            if (text1.StartsWith(@"{\rtf1\ansi"))
            {
                using (RichTextBox input1 = new RichTextBox())
                {
                    input1.Rtf = text1;
                    text1 = input1.Text;
                }
            }
            if (text2.StartsWith(@"{\rtf1\ansi"))
            {
                using (RichTextBox input1 = new RichTextBox())
                {
                    input1.Rtf = text2;
                    text2 = input1.Text;
                }
            }
            return (text1 == text2);
        }

        /// <summary>
        /// Writes one element with every comment record as an RtfText child labelled Initial,
        /// Intermediate or Final Comment, so the full edit history appears instead of only the last
        /// version.
        /// </summary>
        private void ProcessCommentAddendumQueue(string elementName, Queue commentCrud)
        {
            //originial comment always comes first so no "if" statement needed to print that.
            if (commentCrud.Count > 0)
            {
                // A queue holding only the original record that is struck out writes nothing at
                // all, not even the wrapping element.
                if (commentCrud.Count == 5)//only original
                {
                    object[] orArray = commentCrud.ToArray();
                    bool isStruckOut = (bool)orArray[4];
                    if (isStruckOut) return;
                }
                this.writer.WriteStartElement(elementName);
                
                List<string> attrList = new List<string>();
                attrList.Clear();
                // These attributes mark the element content as an encoded RTF text list.
                this.writer.WriteAttributeString("Encoded", "true");
                this.writer.WriteAttributeString("Format", "rtf");
                this.writer.WriteAttributeString("Type", "rtftextlist");
                
                string encodedComment;
                string comments;
                Guid modifiedBy;
                DateTime modifiedOn;
                bool struckOut;
                int numberOfElements = commentCrud.Count;//always at least 5
                int recordsToRemove = numberOfElements / 5;
                bool isOriginal = true;
                string editStatus = "Initial Comment";
                // Every record except the last is written in this loop. For 10 items,
                // recordsToRemove is 2, so exactly one record is written here and the final record
                // below.
                for (int i = recordsToRemove; i > 1; i--)
                {
                    encodedComment = (string)commentCrud.Dequeue();
                    comments = (string)commentCrud.Dequeue();
                    modifiedBy = (Guid)commentCrud.Dequeue();
                    modifiedOn = (DateTime)commentCrud.Dequeue();
                    struckOut = (bool)commentCrud.Dequeue();

                    bool wasEdited = false;
                    if (isOriginal)
                    {
                        // A struck-out original is written without its modifier and date, so the
                        // initial comment shows no author.
                        if (struckOut)
                            wasEdited = this.FormatRtfString(encodedComment, "RtfText", comments, Guid.Empty, DateTime.MinValue, false, editStatus);
                        else
                            wasEdited = this.FormatRtfString(encodedComment, "RtfText", comments, modifiedBy, modifiedOn, false, editStatus);

                        isOriginal = false;
                        // The label moves to "Intermediate Comment" only when FormatRtfString
                        // returns true. The first record that returns true keeps the "Initial
                        // Comment" label.
                        if (wasEdited)
                        {
                            editStatus = "Intermediate Comment";
                        }
                    }
                    else
                    {
                        wasEdited = this.FormatRtfString(encodedComment, "RtfText", comments, modifiedBy, modifiedOn, false, editStatus);
                        if (wasEdited)
                        {
                            editStatus = "Intermediate Comment";
                        }
                    }
                }
                encodedComment = (string)commentCrud.Dequeue();
                comments = (string)commentCrud.Dequeue();
                modifiedBy = (Guid)commentCrud.Dequeue();
                modifiedOn = (DateTime)commentCrud.Dequeue();
                struckOut = (bool)commentCrud.Dequeue();

                //write out the final
                if (numberOfElements > 5 || !struckOut)
                {
                    this.FormatRtfString(encodedComment, "RtfText", comments, modifiedBy, modifiedOn, false, "Final Comment");
                }
                else
                {
                    this.FormatRtfString(encodedComment, "RtfText", comments, Guid.Empty, DateTime.MinValue, false, "Final Comment");
                }
                // Closes the element opened before the records, so the RtfText children nest
                // inside it.
                this.writer.WriteEndElement();//CommentAddendum
            }
        }

        /// <summary>
        /// Returns the notes with each Notes entry of the addendum markup, formatted by
        /// FormatWithDelete, placed before them. Empty notes return an empty string even when
        /// addendum markup exists.
        /// </summary>
        private string FormatNotesString(string notes, string addendumXml, bool isAddendum, Guid modifiedBy, DateTime modifiedOn)
        {
            StringBuilder retVal = new StringBuilder();
            if (IsNotEmptyString(notes))
            {
                if (IsNotEmptyString(addendumXml))
                {
                    XmlDocument docFragment = new XmlDocument();
                    // The fragment can hold several top-level nodes, so it is parsed as the inner
                    // XML of a synthetic AddendumNotes element, after escaping the text inside
                    // Notes elements.
                    XmlNode fakeRoot = docFragment.CreateNode(XmlNodeType.Element, "AddendumNotes", null);
                    string transformedString = this.TranslateXmlSpecialCharacters(addendumXml);
                    fakeRoot.InnerXml = transformedString;

                    // Only direct children named Notes are selected. Each entry's inner text is
                    // followed by two spaces, and the notes themselves come last.
                    XmlNodeList nodeList = fakeRoot.SelectNodes("Notes");
                    foreach (XmlNode childNode in nodeList)
                    {
                        retVal.Append(this.FormatWithDelete(childNode.InnerText, true) + "  ");
                    }
                }
                retVal.Append(notes);
            }
            return retVal.ToString();
        }

        /// <summary>
        /// Wraps addendum markup, unchanged, in an AddendumEntry element whose Name attribute is
        /// built from the given name.
        /// </summary>
        private string FormatAddendaEntry(string name, string addendumXml)
        {
            StringBuilder sbAddendaEntry = new StringBuilder();
            // Markup characters in the name become words and double quotes are dropped, so "A<B &
            // C" becomes "Aless thanB and C" and cannot break the quoted attribute.
            string attributeName = name.Replace("<", "less than").Replace(">", "greater than").Replace("&", "and").Replace("\"", "");
            sbAddendaEntry.Append("<AddendumEntry Name=\"" + attributeName + "\">");
            sbAddendaEntry.Append(addendumXml);
            sbAddendaEntry.Append("</AddendumEntry>");
            return sbAddendaEntry.ToString();
        }

        /// <summary>
        /// Builds a readable change log from addendum markup. Each AddendumEntry contributes the
        /// value of the attribute named by _fieldName, and each other node contributes a Modified
        /// or Deleted line with optional By and On parts.
        /// </summary>
        private string FormatAddendumNotes(string addendumXml)
        {
            StringBuilder retVal = new StringBuilder();
            if (IsNotEmptyString(addendumXml))
            {
                XmlDocument docFragment = new XmlDocument();
                XmlNode fakeRoot = docFragment.CreateNode(XmlNodeType.Element, "AddendumNotes", null);
                string transformedString = this.TranslateXmlSpecialCharacters(addendumXml);
                fakeRoot.InnerXml = transformedString;

                XmlNodeList nodeList = fakeRoot.ChildNodes;
                foreach (XmlNode childNode in nodeList)
                {
                    // The attribute is looked up by the name in _fieldName. On non-entry nodes it
                    // supplies the By part only when present.
                    XmlNode modifiedByName = childNode.Attributes.GetNamedItem(this._fieldName);
                    if (childNode.Name == "AddendumEntry")
                    {
                        retVal.Append(modifiedByName.InnerText);
                    }
                    else
                    {
                        XmlNode modifiedOn = childNode.Attributes.GetNamedItem("Date");
                        // Appended nodes are reported as " Modified". Nodes with names other than
                        // Appended or Deleted get no action word, only their By and On parts.
                        if (childNode.Name == "Appended")
                        {
                            retVal.Append(" Modified");
                        }
                        else if (childNode.Name == "Deleted")
                        {
                            retVal.Append(" Deleted");
                        }
                        if (modifiedByName != null)
                        {
                            retVal.Append(" By " + modifiedByName.InnerText);
                        }
                        if (modifiedOn != null)
                        {
                            retVal.Append(" On " + modifiedOn.InnerText);
                        }
                    }
                    // Every child node, whatever its kind, ends with the XML newline marker.
                    retVal.Append(newlineInXml);
                }
            }
            return retVal.ToString();
        }

        /// <summary>
        /// Escapes &amp;, &lt; and &gt; only inside the text of each &lt;Notes
        /// ...&gt;...&lt;/Notes&gt; element, leaving all other markup as it is. Input without
        /// "&lt;Notes " is returned unchanged.
        /// </summary>
        private string TranslateXmlSpecialCharacters(string input)
        {
            if (input == null || input.Length < 1) return input;

            StringBuilder sb = new StringBuilder();
            int startPosition = 0;
            if (input.Contains("<Notes "))
            {
                // All positions are relative to startPosition, the start of the text not yet
                // copied. For <Notes a="1">x<y</Notes> the tag ends at 13 and the closing tag
                // starts at 16, so "x<y" becomes "x&lt;y".
                while (input.Substring(startPosition).Contains("<Notes "))
                {
                    //find the closing node
                    int closingNodePosition = input.Substring(startPosition).IndexOf("</Notes>");
                    int openingNodePosition = input.Substring(startPosition).IndexOf("<Notes ");
                    int innerXmlPosition = 0;
                    // When the opening tag is not at the start of the remaining text, the search
                    // for its '>' begins at the tag, and the offset is shifted back to be relative
                    // to startPosition.
                    if (openingNodePosition > 0)
                    {
                        innerXmlPosition = input.Substring(startPosition + openingNodePosition).IndexOf(">") + 1;
                        innerXmlPosition += openingNodePosition;
                    }
                    else
                    {
                        innerXmlPosition = input.Substring(startPosition).IndexOf(">") + 1;
                    }

                    // The loop stops when there is no usable closing tag (not found, or at
                    // position 0) or no '>' after the opening tag. The rest of the input is then
                    // copied unescaped below.
                    if (closingNodePosition < 1 || innerXmlPosition < 2) break;

                    sb.Append(input.Substring(startPosition, innerXmlPosition));
                    sb.Append(this.ReplaceXmlSpecialChars(input.Substring((startPosition + innerXmlPosition), (closingNodePosition - innerXmlPosition))));
                    sb.Append("</Notes>");
                    // The 8 skips the length of "</Notes>", so scanning resumes right after the
                    // copied closing tag.
                    startPosition += closingNodePosition + 8;
                }
                // Text after the last processed Notes element is copied as it is.
                if (startPosition < input.Length)//got remainder
                {
                    sb.Append(input.Substring(startPosition));
                }
            }
            else
                sb.Append(input);

            return sb.ToString();
        }

        /// <summary>
        /// Only ampersand and angle brackets are escaped; quote characters pass through unchanged.
        /// </summary>
        private string ReplaceXmlSpecialChars(string input)
        {
            // & must be replaced first, or the & in &lt; and &gt; would be escaped a second time.
            return input.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        /// <summary>
        /// Writes one AttachmentGroup element and, inside it, one Attachment element per
        /// attachment, with a LinkType chosen from strike-out state, stored content and file type.
        /// </summary>
        private void FormatAttachmentGroup(AttachmentGroup group)
        {
            List<string> attrList = new List<string>();
            this.writer.WriteStartElement(VisitContentSource.FieldNames.AttachmentGroup.ToString());
            this.writer.WriteAttributeString("Uid", group.AttachmentGroupUid.ToString());
            // With an attachment type the link name is "TypeName - GroupName"; without one it is
            // just the group name.
            string linkName = (group.AttachmentTypeUid.Equals(Guid.Empty) ? "" : group.AttachmentType.Name + " - ") + group.Name;
            this.writer.WriteAttributeString("LinkName", linkName);
            // The date is rendered in the current culture's short date format.
            this.writer.WriteAttributeString("LinkDate", group.LastModifiedDate.ToShortDateString());
            foreach (Attachment attach in group.AttachmentAttachmentGroup)
            {
                StringBuilder notesContent = new StringBuilder();
                attrList.Clear();
                // The list is built as name/value pairs: Uid first, then LinkType, whose value is
                // added by exactly one branch below.
                attrList.Add("Uid");
                attrList.Add(attach.AttachmentUid.ToString());
                string contentType = "";
                if (attach.AttachmentContentType != null)
                {
                    contentType = TranslateContentType(attach.AttachmentContentType);
                }
                attrList.Add("LinkType");
                // A struck-out attachment is hidden when there are no options or when the options
                // do not show struck-out visits. It is written as Text holding the strike-out
                // notice and notes instead of its content.
                if (attach.StrikeOut && ((this.rpnOptions != null && !this.rpnOptions.ShowStruckOutVisits) || this.rpnOptions == null))
                {
                    attrList.Add("Text");
                    if (attach.FileNameWithExtension != null)
                    {
                        notesContent.Append(attach.FileNameWithExtension + ": ");
                    }
                    notesContent.Append("  This attachment struck from this patient's record. ");
                    notesContent.Append(attach.StrikeOutNotes);
                }
                else if ((attach.IsDBNullValue("AttachmentContentSize") || attach.AttachmentContentSize == 0) && attach.FilePath != null && attach.FilePath.Length > 0)
                {
                    // No stored content but a file path marks a file kept outside the record,
                    // written as Other. This is tested before the image and text checks.
                    attrList.Add("Other");
                }
                else if (attach.GraphicNote != null || contentType == "JPEG" || contentType == "JPG" || contentType == "BMP")
                {
                    // A graphic note counts as an image regardless of the content type.
                    attrList.Add("Image");
                }
                else if (contentType == "TXT")
                {
                    // TXT content is shown inline only when raw content, an attachment type and a
                    // positive size are all present. Otherwise the attachment is Binary.
                    if (attach.RawAttachment != null && attach.AttachmentTypeUid != Guid.Empty && attach.AttachmentContentSize > 0)
                    {
                        attrList.Add("Text");
                        byte[] arBytes = attach.RawAttachment.AttachmentContent;
                        for (int i = 0; i < arBytes.Length; i++)
                        {
                            // Each byte becomes the character with the same code, so byte 65
                            // becomes 'A'. Multi-byte encodings are not decoded.
                            notesContent.Append((char)UInt16.Parse(arBytes[i].ToString(), System.Globalization.NumberStyles.Integer));
                        }
                    }
                    else
                    {
                        attrList.Add("Binary");
                    }
                }
                else
                {
                    attrList.Add("Other");
                }
                if (notesContent.Length > 0)
                {
                    // Line feeds are replaced with the XML newline marker. Attachments with no
                    // text still get an element with an empty value so their attributes are
                    // written.
                    this.FormatElement(VisitContentSource.FieldNames.Attachment.ToString(), notesContent.ToString().Replace("\n", newlineInXml), attrList);
                }
                else
                {
                    this.FormatElement(VisitContentSource.FieldNames.Attachment.ToString(), "", attrList);
                }
            }
            this.writer.WriteEndElement();
        }

        /// <summary>
        /// Normalizes an extension-like content type, so ".jpg" becomes "JPG" and matches the
        /// comparisons above.
        /// </summary>
        private string TranslateContentType(string rawContentType)
        {
            string contentType = rawContentType.ToUpper();
            return contentType.Replace(".", "");
        }
	}
}

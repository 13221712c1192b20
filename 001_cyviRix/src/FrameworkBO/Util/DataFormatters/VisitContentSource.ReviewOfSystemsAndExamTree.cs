/*
 * Builds the review-of-systems (ROS) and physical-exam (PE) sections of a visit's XML output,
 * writing through the shared writer field. GetROSInfo puts de-duplicated ROS comments into
 * five-entry queue records. It then walks the visit's ROS rows, sorted by provider order, and
 * groups them by system into a combined paragraph, denies-only and complaints-only paragraphs, an
 * XML list built by FormatSymptomElement, and addendum text. GetPEInfo handles PE comments the
 * same way, then calls BuildPETree to fill the instance field root and renders each top-level node
 * as normal, abnormal and list text. BuildPETree compares each row with the previous one through
 * GetCurrentPEState and creates or reuses Left, Right or unsided nodes, so rows must arrive
 * grouped by parent system, system, symptom and description.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using log4net;
using Neo.Core;
using Neo.Framework;

namespace FrameworkBO.Util.DataFormatters
{
    /// <summary>
    /// Abstracts the way a visit is converted to formatted plain text or XML.
    /// </summary>
    public partial class VisitContentSource : ContentSourceBase
    {
        /// <summary>
        /// Returns at once when NeedsROS(null) is false. Otherwise it writes, in this order: the
        /// ROS comment elements; an ROSParagraph element holding the combined text and its XML
        /// list; the denies-only and complaints-only elements, which are written even when empty;
        /// and the addendum element when any ROS row carries addendum notes.
        /// </summary>
        private void GetROSInfo()
        {
            if (!NeedsROS(null))
                return;

            StringBuilder plainText = new StringBuilder("");
            // These two builders are filled alongside plainText, each with only one side of each
            // system's sentence; see the calls below that pass the always-empty combined list.
            StringBuilder deniesOnlyText = new StringBuilder();
            StringBuilder complaintsOnlyText = new StringBuilder();
            StringBuilder addendumText = new StringBuilder("");
            // Holds the system of the group being collected. Guid.Empty means no group is open
            // yet, so the first row never flushes anything.
            Guid currentSystemUid = Guid.Empty;
            IEntityObjectList<cyviRix.Prm.BusinessObject.VisitComment> visitCommentsFound = null;
            // Non-generic queue holding five entries per kept comment, in this order: the text,
            // the comment UID as a string, the last modifier UID, the last modified date, and a
            // flag. Readers must dequeue the entries in that order.
            Queue commentQueue = new Queue();

            //get ros comments
            visitCommentsFound = visit.VisitCommentVisit.Find(cyviRix.Prm.BusinessObject.VisitComment.RosCommentProperty + " != {0}", (object[])null);
            if (visitCommentsFound != null && visitCommentsFound.Count > 0)
            {
                // Sorting by display order makes the duplicate check below compare against the
                // preceding comment in display order, and it makes visitCommentsFound[0] the
                // comment with the lowest order.
                visitCommentsFound.Sort(cyviRix.Prm.BusinessObject.VisitComment.DisplayOrderProperty, SortDirection.Ascending);

                string previousComment = "";
                foreach (cyviRix.Prm.BusinessObject.VisitComment visitComment in visitCommentsFound)
                {
                    // A comment is enqueued only when its text differs, by SameText, from the last
                    // kept comment. A skipped duplicate does not update previousComment, so a run
                    // of identical comments collapses to its first entry.
                    if (IsNotEmptyString(visitComment.RosComment) && !SameText(previousComment, visitComment.RosComment))
                    {
                        previousComment = visitComment.RosComment;
                        commentQueue.Enqueue(visitComment.RosComment);
                        commentQueue.Enqueue(visitComment.VisitCommentUid.ToString());
                        commentQueue.Enqueue(visitComment.LastModifiedByUid);
                        commentQueue.Enqueue(visitComment.LastModifiedDate);
                        // The flag is true when this comment's DisplayOrder equals 0 if the first
                        // sorted comment has order 0, and equals 1 otherwise. Orders 0,1,2 flag
                        // only 0; orders 1,2 flag only 1; orders 2,3 flag none.
                        commentQueue.Enqueue(visitComment.DisplayOrder == (visitCommentsFound[0].DisplayOrder == 0 ? 0 : 1));
                    }
                }

                // The copy is taken before ProcessCommentQueue receives the original, so the
                // addendum pass gets the same records whatever the first call does to its queue.
                Queue tempCommentQueue = new Queue(commentQueue);
                // The instance field useEncoding is switched on only while the comment queues are
                // processed and is turned off again right after.
                useEncoding = true;
                ProcessCommentQueue(FieldNames.ROSComment.ToString(), commentQueue);
                // Addendum output for comments is produced only for completed visits.
                if (visit.IsCompleted)
                    ProcessCommentAddendumQueue(FieldNames.ROSCommentAddendumNotes.ToString(), tempCommentQueue);
                useEncoding = false;
            }

            // Collects one ROSSystem child per flushed system. It is serialized into ROSParagraph
            // only if plainText ends up non-empty.
            XElement rosSystems = new XElement(FieldNames.FormattedList.ToString());
            rosSystems.SetAttributeValue("Format", "xml");

            if (visit.VisitRosVisit != null && visit.VisitRosVisit.Count > 0)
            {
                // Convert the set to an array.
                // Sort.
                cyviRix.Prm.BusinessObject.VisitRos[] vrosArray = new cyviRix.Prm.BusinessObject.VisitRos[visit.VisitRosVisit.Count];
                visit.VisitRosVisit.CopyTo(vrosArray, 0);
                // The grouping below relies on this sort putting the rows of one system next to
                // each other. If a system's rows are split apart, that system is flushed and
                // printed more than once.
                Array.Sort(vrosArray, new cyviRix.Prm.BusinessObject.VisitRos.Comparer(visit.Provider.ROSOrder));

                // The local named denies receives rows whose DenyFlag is false, and complaints
                // receives rows whose DenyFlag is true. combined is never added to, so it stays
                // empty and is passed where one side of a sentence must be left out.
                ArrayList denies = new ArrayList(vrosArray.Length);
                ArrayList complaints = new ArrayList(vrosArray.Length);
                ArrayList combined = new ArrayList();
                string system = "";
                // Historian phrasing is used when either a historian UID or a historian
                // representative name is present.
                bool togglePhrasing = (visit.HistorianUid != Guid.Empty || !string.IsNullOrEmpty(visit.HistorianRepName));




                foreach (cyviRix.Prm.BusinessObject.VisitRos rosItem in vrosArray)
                {
                    string notes = "";
                    // The notes text, built by FormatNotesString from the notes, addendum and
                    // modification details, is parenthesized and appended after the symptom name.
                    // Rows without notes get nothing appended.
                    if (IsNotEmptyString(rosItem.Notes))
                        notes = Parenthesize(FormatNotesString(rosItem.Notes, rosItem.AddendumNotes, rosItem.IsAddendum, rosItem.LastModifiedByUid, rosItem.LastModifiedDate), true);


                    // A change of RosSystemUid closes the previous group: its lists are flushed to
                    // every output and cleared before the new system's rows are collected.
                    if (!currentSystemUid.Equals(rosItem.RosSystemUid))
                    {
                        if (currentSystemUid != Guid.Empty)
                        {
                            if (complaints.Count > 0 || denies.Count > 0)
                            {
                                // FormatSymptomStrings takes its lists as (deniesStrings,
                                // complaintStrings), so complaints (DenyFlag true) lands in the
                                // denial phrase and denies (DenyFlag false) in the complaint
                                // phrase. Example: Eyes with pain (DenyFlag false) and itching
                                // (DenyFlag true) gives a sentence that reports the bolded pain
                                // after the complaint phrase and itching after "but denied".
                                plainText.Append(FormatSymptomStrings(system, complaints, denies, togglePhrasing));
                                // Pairing complaints with the empty combined list keeps only the
                                // DenyFlag-true rows, rendered with the denial phrase. A system
                                // whose rows all have DenyFlag false yields an empty builder here.
                                deniesOnlyText.Append(FormatSymptomStrings(system, complaints, combined, togglePhrasing));
                                // Likewise, only the DenyFlag-false rows survive here, rendered
                                // with the complaint phrase.
                                complaintsOnlyText.Append(FormatSymptomStrings(system, combined, denies, togglePhrasing));
                                FormatSymptomElement(rosSystems, system, complaints, denies, togglePhrasing);
                            }
                        }
                        // The lists are cleared even when the closed group was empty, and also on
                        // the first row, when no group was open.
                        complaints.Clear();
                        denies.Clear();
                        system = rosItem.RosSystemName;
                        currentSystemUid = rosItem.RosSystemUid;
                    }

                    // DenyFlag-false symptoms are wrapped in bold. Both kinds go through
                    // Uncapitalize, get their notes appended, and are then passed with IsDelete to
                    // FormatWithDelete. An empty result keeps the row out of both lists.
                    string symptomString = FormatWithDelete((!rosItem.DenyFlag ? "<bold>" + Uncapitalize(rosItem.RosSymptomName) + "</bold>" : Uncapitalize(rosItem.RosSymptomName)) + notes, rosItem.IsDelete);

                    if (!string.IsNullOrEmpty(symptomString))
                    {
                        if (!rosItem.DenyFlag)
                            denies.Add(symptomString);
                        else
                            complaints.Add(symptomString);
                    }

                    // An addendum entry is collected for every row with non-null AddendumNotes,
                    // including rows dropped from the lists above. The label reads "System
                    // Symptom", or "System denies Symptom" when DenyFlag is true.
                    if (rosItem.AddendumNotes != null)
                    {
                        string preposition = " ";
                        if (rosItem.DenyFlag)
                            preposition = " denies ";

                        addendumText.Append(FormatAddendaEntry(rosItem.RosSystemName + preposition + rosItem.RosSymptomName,
                            rosItem.AddendumNotes));
                    }

                }
                // Flushes the last group, which the change-of-system check inside the loop never
                // reaches.
                if (complaints.Count > 0 || denies.Count > 0)
                {
                    plainText.Append(FormatSymptomStrings(system, complaints, denies, togglePhrasing));
                    deniesOnlyText.Append(FormatSymptomStrings(system, complaints, combined, togglePhrasing));
                    complaintsOnlyText.Append(FormatSymptomStrings(system, combined, denies, togglePhrasing));
                    FormatSymptomElement(rosSystems, system, complaints, denies, togglePhrasing);
                }
            }

            // ROSParagraph holds two FormattedList children: the plain text written through
            // FormatElement, and the XML list written raw because rosSystems is already serialized
            // XML.
            if (plainText.Length > 0)
            {
                writer.WriteStartElement(FieldNames.ROSParagraph.ToString());
                FormatElement(FieldNames.FormattedList.ToString(), plainText.ToString());
                writer.WriteRaw(rosSystems.ToString());
                writer.WriteEndElement();
            }

            // These two elements are written even when their text is empty, unlike ROSParagraph.
            FormatElement(FieldNames.ROSParagraphDeniesOnly.ToString(), deniesOnlyText.ToString());
            FormatElement(FieldNames.ROSParagraphComplaintsOnly.ToString(), complaintsOnlyText.ToString());
            if (addendumText.Length > 0)
            {
                // addendumText can be non-empty only when VisitRosVisit had rows, so
                // RelatedEntityObjects is read only in that case.
                FormatElement(FieldNames.ROSAddendumNotes.ToString(), FormatAddendumNotes(addendumText.ToString()) + FormatAddendumHistory(visit.VisitRosVisit.RelatedEntityObjects));
            }
        }

        /// <summary>
        /// Builds one system's sentence: the system name underlined, followed by the complaint
        /// phrase with complaintStrings, the denial phrase with deniesStrings, or "complained of …
        /// but denied …" when both lists have items. With hasHistorian the phrases become "The
        /// historian reported" and "The historian denied". Returns an empty builder when both lists
        /// are empty. Callers pass their lists in the opposite order to the lists' local names, so
        /// check the argument order before reordering these parameters.
        /// </summary>
        private StringBuilder FormatSymptomStrings(string system, ArrayList deniesStrings, ArrayList complaintStrings, bool hasHistorian)
        {
            StringBuilder result = new StringBuilder();
            if (deniesStrings.Count == 0 && complaintStrings.Count == 0)
                return result;

            result.Append("<underline>" + system + "</underline>:  ");
            string complaintPhrase = hasHistorian ? "The historian reported" : "The patient complained of";
            string denialPhrase = hasHistorian ? "The historian denied" : "The patient denied";

            if (deniesStrings.Count > 0 && complaintStrings.Count > 0)
                result.AppendFormat("{0} {1} but denied {2}.<newline/>",
                    complaintPhrase, CommaSeparatedList(complaintStrings, " and "),
                    CommaSeparatedList(deniesStrings, " and "));
            else if (deniesStrings.Count > 0)
                result.AppendFormat("{0} {1}.<newline/>", denialPhrase, CommaSeparatedList(deniesStrings, " and "));
            else
                result.AppendFormat("{0} {1}.<newline/>", complaintPhrase, CommaSeparatedList(complaintStrings, " and "));


            return result;
        }

        /// <summary>
        /// Generats an XML element to describe the ROS statement
        /// </summary>
        private void FormatSymptomElement(XElement root, string system, ArrayList deniesStrings, ArrayList complaintStrings, bool hasHistorian)
        {
            // Mirrors FormatSymptomStrings, but adds a ROSSystem element under root whose text is
            // the system name and whose ROSSymptom child holds the sentence. Nothing is added when
            // both lists are empty.
            if (deniesStrings.Count == 0 && complaintStrings.Count == 0)
                return;
            XElement systemElement = new XElement("ROSSystem");
            root.Add(systemElement);
            // Value must be set before the ROSSymptom child is added, because assigning
            // XElement.Value replaces all child nodes. The null fallback avoids the exception the
            // Value setter throws on null.
            systemElement.Value = system ?? string.Empty;
            string complaintPhrase = hasHistorian ? "The historian reported" : "The patient complained of";
            string denialPhrase = hasHistorian ? "The historian denied" : "The patient denied";

            XElement symptomElement = new XElement("ROSSymptom");
            systemElement.Add(symptomElement);

            // The sentence is stored as text, so tokens such as <newline/> are escaped when
            // rosSystems is serialized instead of becoming child elements. No underlined system
            // prefix is added, since the system name is already the parent element's text.
            if (deniesStrings.Count > 0 && complaintStrings.Count > 0)
                symptomElement.Value = string.Format("{0} {1} but denied {2}.<newline/>",
                    complaintPhrase, CommaSeparatedList(complaintStrings, " and "),
                    CommaSeparatedList(deniesStrings, " and "));
            else if (deniesStrings.Count > 0)
                symptomElement.Value = string.Format("{0} {1}.<newline/>", denialPhrase, CommaSeparatedList(deniesStrings, " and "));
            else
                symptomElement.Value = string.Format("{0} {1}.<newline/>", complaintPhrase, CommaSeparatedList(complaintStrings, " and "));

        }


        //
        // PE
        //

        private void GetPEInfo(cyviRix.Prm.BusinessObject.Visit inVisit)
        {

            // Returns at once when NeedsPE(null) is false. Otherwise it writes the PE comment
            // elements; then a PE element, named with Prefix, holding FormattedText and
            // FormattedList when either has content; then the abnormal paragraph and the addendum
            // element, each only when non-empty.
            if (!NeedsPE(null))
                return;

            StringBuilder normalParagraph = new StringBuilder("");
            StringBuilder abnormalParagraph = new StringBuilder("");
            StringBuilder addendumText = new StringBuilder("");
            StringBuilder pePlainText = new StringBuilder();
            IEntityObjectList<cyviRix.Prm.BusinessObject.VisitComment> visitCommentsFound = null;
            Queue commentQueue = new Queue();

            //get pe comments
            visitCommentsFound = inVisit.VisitCommentVisit.Find(cyviRix.Prm.BusinessObject.VisitComment.PECommentProperty + " != {0}", (object[])null);
            if (visitCommentsFound != null && visitCommentsFound.Count > 0)
            {
                visitCommentsFound.Sort(cyviRix.Prm.BusinessObject.VisitComment.DisplayOrderProperty, SortDirection.Ascending);

                string previousComment = "";
                foreach (cyviRix.Prm.BusinessObject.VisitComment visitComment in visitCommentsFound)
                {
                    // Uses the same five-entry queue records, duplicate collapsing and first-order
                    // flag as the ROS comments, here based on PEComment.
                    if (IsNotEmptyString(visitComment.PEComment) && !SameText(previousComment, visitComment.PEComment))
                    {
                        previousComment = visitComment.PEComment;
                        commentQueue.Enqueue(visitComment.PEComment);
                        commentQueue.Enqueue(visitComment.VisitCommentUid.ToString());
                        commentQueue.Enqueue(visitComment.LastModifiedByUid);
                        commentQueue.Enqueue(visitComment.LastModifiedDate);
                        commentQueue.Enqueue(visitComment.DisplayOrder == (visitCommentsFound[0].DisplayOrder == 0 ? 0 : 1));
                    }
                }

                Queue tempCommentQueue = new Queue(commentQueue);
                useEncoding = true;
                ProcessCommentQueue(FieldNames.PEComment.ToString(), commentQueue);
                if (visit.IsCompleted)
                    ProcessCommentAddendumQueue(FieldNames.PECommentAddendumNotes.ToString(), tempCommentQueue);
                useEncoding = false;
            }

            if (inVisit.VisitPEVisit != null &&
                inVisit.VisitPEVisit.Count != 0)
            {
                PETreeNode thisRoot = new PETreeNode();
                // Sorting by DisplaySort groups the rows by parent system, system, symptom and
                // description for BuildPETree, which only compares each row with the one before
                // it.
                IEntityObjectList<cyviRix.Prm.BusinessObject.VisitPE> visitPEs = inVisit.VisitPEVisit.GetSortedList(cyviRix.Prm.BusinessObject.VisitPE.DisplaySort, SortDirection.Ascending);

                // BuildPETree adds its nodes to the instance field root, which the loop below
                // reads, so it must run first.
                BuildPETree(visitPEs);


                // Construct a list of all the nodes from all the sections.

                LinkedList<PETreeNode> base1 = root.GetChildren();
                // Each top-level node is a parent system, possibly split into Left and Right
                // nodes, and it can contribute to up to three outputs.
                for (LinkedListNode<PETreeNode> peNode = base1.First; peNode != null; peNode = peNode.Next)
                {
                    string plainString = FormatAsTextSystemPENodes(peNode.Value);
                    // A result equal to newlineInXml alone, compared case-insensitively, counts as
                    // empty, so no bold heading is written for a system with no text.
                    if (!string.IsNullOrEmpty(plainString) && !string.Equals(plainString, newlineInXml, System.StringComparison.OrdinalIgnoreCase))
                    {
                        normalParagraph.Append("<bold>" + peNode.Value.Name + "</bold>:<newline/>");
                        normalParagraph.Append(plainString);
                    }

                    // The abnormal formatter runs only when this node or one of its descendants is
                    // marked Abnormal.
                    if (HasAbnormalNodes(peNode.Value))
                    {
                        plainString = FormatAsTextAbnormalSystemPENodes(peNode.Value);
                        if (!string.IsNullOrEmpty(plainString) &&
                            !string.Equals(plainString, newlineInXml, System.StringComparison.OrdinalIgnoreCase))
                        {
                            abnormalParagraph.Append("<bold>" + peNode.Value.Name + "</bold>:<newline/>");
                            abnormalParagraph.Append(plainString);
                        }
                    }

                    // In the list form the bold heading and its content are separated by
                    // newlineInXml rather than by a colon and newline token.
                    plainString = FormatAsListSystemPENodes(peNode.Value);
                    if (!string.IsNullOrEmpty(plainString) && !string.Equals(plainString, newlineInXml, System.StringComparison.OrdinalIgnoreCase))
                    {
                        pePlainText.Append("<bold>" + peNode.Value.Name + "</bold>");
                        pePlainText.Append(newlineInXml);
                        pePlainText.Append(plainString);
                    }

                }
                // scan visitPEs for all items with addendums, adding them to the appropriate paragraph.
                foreach (cyviRix.Prm.BusinessObject.VisitPE visitPE in visitPEs)
                {
                    // This pass reads the sorted rows directly, so rows that BuildPETree skipped
                    // for IsDelete or a missing parent system name still contribute addendum
                    // entries. The label joins the trimmed parent system name, the text from
                    // FormatSymptomName and the trimmed description name with single spaces; null
                    // names become empty.
                    if (visitPE.AddendumNotes != null)
                    {
                        string symptom = (visitPE.PEParentSystemName?.Trim() ?? string.Empty) +
                                         " " + FormatSymptomName(visitPE) +
                                         " " + (visitPE.PEDescriptionName?.Trim() ?? string.Empty);
                        addendumText.Append(FormatAddendaEntry(symptom, visitPE.AddendumNotes));
                    }
                }
            }
            // The PE element is opened only when at least one of its two children will be written.
            if (normalParagraph.Length > 0 || pePlainText.Length > 0)
            {

                writer.WriteStartElement(Prefix + FieldNames.PE.ToString());
                if (normalParagraph.Length > 0)
                {
                    // The leading newlineInXml is added to the text form only; the list form
                    // starts directly with its first bold heading.
                    FormatElement(FieldNames.FormattedText.ToString(), (newlineInXml + normalParagraph.ToString()), false, false);
                }

                if (pePlainText.Length > 0)
                {
                    FormatElement(FieldNames.FormattedList.ToString(), pePlainText.ToString(), false, false);
                }
                writer.WriteEndElement();
            }
            if (abnormalParagraph.Length > 0)
                FormatElement(FieldNames.PEAbnormalParagraph.ToString(), newlineInXml + abnormalParagraph.ToString());
            if (addendumText.Length > 0)
            {
                // As with ROS, addendumText is non-empty only when PE rows existed.
                FormatElement(FieldNames.PEAddendumNotes.ToString(), FormatAddendumNotes(addendumText.ToString()) + FormatAddendumHistory(visit.VisitPEVisit.RelatedEntityObjects));
            }
        }

        /// <summary>
        /// This method takes a Set of PE objects, and creates a tree with it.
        /// </summary>
        private void BuildPETree(IEntityObjectList<cyviRix.Prm.BusinessObject.VisitPE> visitPEs)
        {
            // These hold the UIDs of the previous kept row. All start empty, so the first kept row
            // is always classed as NextParentSystem.
            Guid lastParentSystem = Guid.Empty;
            Guid lastSystem = Guid.Empty;
            Guid lastSymptom = Guid.Empty;
            Guid lastDescription = Guid.Empty;
            PEState state = PEState.Undefined;

            // Current insertion points for the left (or unsided) branch and the right branch of
            // the tree. A null means that side does not exist for the current group.
            PETreeNode parentSystemNode = null, parentSystemNodeForRightPE = null;
            PETreeNode symptomNode = null, symptomNodeForRightPE = null;
            PETreeNode descriptionNode = null, descriptionNodeForRightPE = null;

            foreach (cyviRix.Prm.BusinessObject.VisitPE visitPE in visitPEs)
            {

                //  first check for deleted items since we don't need them. And then
                //  check to see what kind of entry it is in the list.
                if (visitPE.IsDelete == false && !string.IsNullOrEmpty(visitPE.PEParentSystemName))
                {
                    // Rows that are deleted or lack a parent system name are skipped entirely and
                    // leave the last-seen UIDs untouched. The state names the highest level whose
                    // UID differs from the previous kept row.
                    state = GetCurrentPEState(visitPE, lastParentSystem, lastSystem, lastSymptom, lastDescription);

                    switch (state)
                    {
                        // A new parent system resolves or creates the parent node or nodes and the
                        // system beneath them. The lower insertion points are cleared because they
                        // belonged to the old parent.
                        case PEState.NextParentSystem:
                            //  create a new parent system node based on the contents of visitPE
                            CreateParentSystemNode(visitPE, out parentSystemNode, out parentSystemNodeForRightPE);
                            symptomNode = null;
                            symptomNodeForRightPE = null;
                            descriptionNode = null;
                            descriptionNodeForRightPE = null;

                            break;

                        case PEState.NextSystem:
                            // When any level is bilateral and a side is recorded,
                            // CreateParentSystemNode finds the existing Left/Right or plain parent
                            // node by name, creating it if needed, and adds the system under it.
                            if (IsNodeValidBilateral(visitPE))
                            {
                                //  create leftand right system nodes
                                CreateParentSystemNode(visitPE, out parentSystemNode, out parentSystemNodeForRightPE);
                            }
                            else
                            {
                                //  checking if we need a left or a right side system from data here coz we could have data that
                                //  is not bilateral beneath a bilateral system
                                LocateParentSystemNode(visitPE, out parentSystemNode, out parentSystemNodeForRightPE);
                                if (parentSystemNode != null)
                                    CreateSystemNode(visitPE, parentSystemNode);

                                if (parentSystemNodeForRightPE != null)
                                    CreateSystemNode(visitPE, parentSystemNodeForRightPE);
                            }


                            break;

                        case PEState.NextSymptom:
                            // Despite the variable names, these receive the system nodes found for
                            // this row, under which the new symptom is created.
                            LocateSystemNode(visitPE, out symptomNode, out symptomNodeForRightPE);

                            if (IsNodeValidBilateral(visitPE))
                            {

                                // This branch handles a recorded side whose system node was not
                                // found: Both needs both nodes, Left needs the left node and Right
                                // needs the right node.
                                if ((visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Both &&
                                        (symptomNode == null || symptomNodeForRightPE == null)) ||
                                    (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Left &&
                                        (symptomNode == null)) ||
                                    (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Right &&
                                        (symptomNodeForRightPE == null)))
                                {
                                    //  bilateralty issue
                                    if (visitPE.IsPESymptomBilateral)
                                    {
                                        //  this means add this under both systems
                                        if (symptomNode != null)
                                            CreateSymptomNode(visitPE, symptomNode);

                                        if (symptomNodeForRightPE != null)
                                            CreateSymptomNode(visitPE, symptomNodeForRightPE);
                                    }
                                    else if (visitPE.IsPESystemBilateral)
                                    {
                                        LocateParentSystemNode(visitPE, out parentSystemNode, out parentSystemNodeForRightPE);
                                        if (parentSystemNode != null)
                                            CreateSystemNode(visitPE, parentSystemNode);

                                        if (parentSystemNodeForRightPE != null)
                                            CreateSystemNode(visitPE, parentSystemNodeForRightPE);
                                    }
                                    else
                                    {
                                        // create left and right nodes
                                        CreateParentSystemNode(visitPE, out parentSystemNode, out parentSystemNodeForRightPE);
                                    }
                                }
                                else
                                {
                                    //  create a symptom node only on the one given after verification - based
                                    // on bilateralty 
                                    if (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Both ||
                                        visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Left)
                                        CreateSymptomNode(visitPE, symptomNode);
                                    if (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Both ||
                                        visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Right)
                                        CreateSymptomNode(visitPE, symptomNodeForRightPE);

                                }

                            }
                            else
                            {
                                // Without a recorded side, the symptom is added under every system
                                // node found, which may be none.
                                if (symptomNode != null)
                                    CreateSymptomNode(visitPE, symptomNode);
                                if (symptomNodeForRightPE != null)
                                    CreateSymptomNode(visitPE, symptomNodeForRightPE);
                            }
                            break;

                        case PEState.NextDescription:
                            // These receive the symptom nodes found for this row, under which the
                            // description is created.
                            LocateSymptomNode(visitPE, out descriptionNode, out descriptionNodeForRightPE);

                            if (IsNodeValidBilateral(visitPE))
                            {

                                // Same missing-node test as for symptoms, now against the located
                                // symptom nodes. The fallbacks add a case that resolves the parent
                                // system again when only that level is bilateral.
                                if ((visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Both && (descriptionNode == null || descriptionNodeForRightPE == null)) ||
                                    (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Left && descriptionNode == null) ||
                                    (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Right && descriptionNodeForRightPE == null))
                                {
                                    //  bilateralty issue
                                    if (visitPE.IsPESymptomBilateral)
                                    {
                                        //  go locate the symptom node
                                        LocateSystemNode(visitPE, out symptomNode, out symptomNodeForRightPE);

                                        if (symptomNode != null)
                                            CreateSymptomNode(visitPE, symptomNode);

                                        if (symptomNodeForRightPE != null)
                                            CreateSymptomNode(visitPE, symptomNodeForRightPE);

                                    }
                                    else if (visitPE.IsPESystemBilateral)
                                    {
                                        LocateParentSystemNode(visitPE, out parentSystemNode, out parentSystemNodeForRightPE);
                                        if (parentSystemNode != null)
                                            CreateSystemNode(visitPE, parentSystemNode);

                                        if (parentSystemNodeForRightPE != null)
                                            CreateSystemNode(visitPE, parentSystemNodeForRightPE);

                                    }
                                    else if (visitPE.IsPEParentSystemBilateral)
                                    {
                                        // create left and right nodes
                                        CreateParentSystemNode(visitPE, out parentSystemNode, out parentSystemNodeForRightPE);
                                    }
                                    else
                                    {
                                        //  create a description node only on the one given - based on bilateralty 
                                        if (descriptionNode != null)
                                        {
                                            if (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Both ||
                                                visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Left)
                                                CreateDescriptionNode(visitPE, descriptionNode);
                                        }

                                        if (descriptionNodeForRightPE != null)
                                        {
                                            if (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Both ||
                                                visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Right)
                                                CreateDescriptionNode(visitPE, descriptionNodeForRightPE);
                                        }
                                    }
                                }
                                else
                                {
                                    //  create a description node only on the one given - based on bilateralty 
                                    if (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Both ||
                                        visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Left)
                                        CreateDescriptionNode(visitPE, descriptionNode);
                                    // Both located nodes exist for the recorded side or sides
                                    // here, so the description is added directly.
                                    if (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Both ||
                                        visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Right)
                                        CreateDescriptionNode(visitPE, descriptionNodeForRightPE);

                                }

                            }
                            else
                            {
                                // Without a recorded side, the description is added under every
                                // symptom node found, which may be none.
                                if (descriptionNode != null)
                                    CreateDescriptionNode(visitPE, descriptionNode);
                                if (descriptionNodeForRightPE != null)
                                    CreateDescriptionNode(visitPE, descriptionNodeForRightPE);
                            }

                            break;

                        // A row whose four UIDs all match the previous kept row adds no node to
                        // the tree.
                        case PEState.Undefined:
                            lastParentSystem = Guid.Empty;
                            lastSystem = Guid.Empty;
                            lastSymptom = Guid.Empty;
                            lastDescription = Guid.Empty;
                            parentSystemNode = null;
                            symptomNode = null;
                            descriptionNode = null;
                            break;
                    }
                    // headers
                    lastParentSystem = visitPE.PEParentSystemUid;
                    lastSystem = visitPE.PESystemUid;
                    lastSymptom = visitPE.PESymptomUid;
                    lastDescription = visitPE.PEDescriptionUid;
                }
            }
        }

        /// <summary>
        /// Returns true only when at least one level of the row is bilateral and a side is
        /// recorded, meaning BilateralityValueNull has a value that is not NoOp. A row with no
        /// bilateral level always returns false.
        /// </summary>
        private bool IsNodeValidBilateral(cyviRix.Prm.BusinessObject.VisitPE visitPE)
        {
            bool isValidBilateralNode = false;
            if (visitPE.IsPEParentSystemBilateral || visitPE.IsPESystemBilateral || visitPE.IsPESymptomBilateral)
            {
                /* a bilateral node is not valid when no side was chosen (BilateralityValue is a no-op). */
                isValidBilateralNode = visitPE.BilateralityValueNull.HasValue && (visitPE.BilateralityValue != cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.NoOp);
            }
            return isValidBilateralNode;
        }

        /// <summary>
        /// Requires a recorded side first. For the parent-system, system and symptom states it then
        /// tests the bilateral flag of that same level.
        /// </summary>
        private bool IsBilateralAtThisLevel(PEState currentLevel, cyviRix.Prm.BusinessObject.VisitPE visitPE)
        {
            if (!IsNodeValidBilateral(visitPE))
                return false;

            if (currentLevel == PEState.NextParentSystem &&
                visitPE.IsPEParentSystemBilateral)
                return true;

            if (currentLevel == PEState.NextSystem &&
                visitPE.IsPESystemBilateral)
                return true;

            if (currentLevel == PEState.NextSymptom &&
                visitPE.IsPESymptomBilateral)
                return true;

            if (currentLevel == PEState.NextDescription &&
                !visitPE.IsPEParentSystemBilateral &&
                !visitPE.IsPESystemBilateral &&
                !visitPE.IsPESymptomBilateral)
                return true;

            return false;
        }

        private PEState GetCurrentPEState(cyviRix.Prm.BusinessObject.VisitPE visitPE, Guid lastParentSystem, Guid lastSystem, Guid lastSymptom, Guid lastDescription)
        {
            // Levels are compared top-down, so a changed parent system wins over any lower change.
            // Example: previous (P1,S1,Y1,D1) and current (P1,S1,Y2,D1) gives NextSymptom;
            // identical UIDs give Undefined. An empty last value counts as a change at that level.
            if (lastParentSystem == Guid.Empty ||
                lastParentSystem != visitPE.PEParentSystemUid)
            {
                return PEState.NextParentSystem;
            }
            else if (lastSystem == Guid.Empty ||
                     lastSystem != visitPE.PESystemUid)
            {
                return PEState.NextSystem;
            }
            else if (lastSymptom == Guid.Empty ||
                     lastSymptom != visitPE.PESymptomUid)
            {
                return PEState.NextSymptom;
            }
            else if (lastDescription == Guid.Empty ||
                     lastDescription != visitPE.PEDescriptionUid)
            {
                return PEState.NextDescription;
            }

            return PEState.Undefined;
        }

        /// <summary>
        /// Depth-first search that stops at the first node marked Abnormal. A node that is not
        /// abnormal and has no children returns false.
        /// </summary>
        private bool HasAbnormalNodes(PETreeNode thisNode)

        {
            if (thisNode.Abnormal)
                return true;

            bool hasAbnormal = false;
            LinkedList<PETreeNode> children = thisNode.GetChildren();
            for (LinkedListNode<PETreeNode> peNode = children.First; peNode != null; peNode = peNode.Next)
            {
                // The break keeps a later false child from overwriting a true result.
                hasAbnormal = HasAbnormalNodes(peNode.Value);
                if (hasAbnormal)
                    break;
            }

            return hasAbnormal;
        }

        /// <summary>
        /// Resolves the top-level node or nodes for the row's trimmed parent system name, then adds
        /// the system under each. A bilateral parent with a recorded side gets nodes named with a
        /// "Left " or "Right " prefix, or both prefixes for Both. A non-bilateral parent gets one
        /// plain-named node returned in leftParentSystem. Existing nodes are found by name with
        /// root.Contains, so repeated calls reuse nodes rather than duplicate them.
        /// </summary>
        private void CreateParentSystemNode(cyviRix.Prm.BusinessObject.VisitPE visitPE, out PETreeNode leftParentSystem, out PETreeNode rightParentSystem)
        {
            string parentSystemName = visitPE.PEParentSystemName?.Trim() ?? string.Empty;
            leftParentSystem = null;
            rightParentSystem = null;

            // Example: " Extremities " with Both yields or reuses "Left Extremities" and "Right
            // Extremities". A bilateral parent without a recorded side leaves both outputs null,
            // so no system node is created.
            if (visitPE.IsPEParentSystemBilateral)
            {
                // create left and right nodes if both is selected, node already exists if
                // its already been created. So only create symptom.

                if (visitPE.BilateralityValueNull.HasValue && visitPE.BilateralityValue != cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.NoOp)

                {
                    if (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Left ||
                        visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Both)
                    {
                        leftParentSystem = root.Contains("Left " + parentSystemName);
                        if (leftParentSystem == null)
                        {
                            leftParentSystem = new PETreeNode("Left " + parentSystemName);
                            root.Add(leftParentSystem);
                        }
                    }
                    if (visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Right ||
                        visitPE.BilateralityValue == cyviRix.Prm.BusinessObject.VisitPE.BilateralityValues.Both)
                    {
                        rightParentSystem = root.Contains("Right " + parentSystemName);
                        if (rightParentSystem == null)
                        {
                            rightParentSystem = new PETreeNode("Right " + parentSystemName);
                            root.Add(rightParentSystem);
                        }
                    }
                }
            }
            else
            {
                // For a non-bilateral parent the right output stays null, which callers treat as
                // having no right branch.
                leftParentSystem = root.Contains(parentSystemName);
                if (leftParentSystem == null)
                {
                    leftParentSystem = new PETreeNode(parentSystemName);
                    root.Add(leftParentSystem);
                }

            }
            // create system
            if (leftParentSystem != null)
                CreateSystemNode(visitPE, leftParentSystem);
            // The right branch gets its own system node only when a right parent was resolved.
            if (rightParentSystem != null)
                CreateSystemNode(visitPE, rightParentSystem);

        }


    }
}

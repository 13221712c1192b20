/*
 * Builds the plan, confidential-note and vitals parts of a visit's generated content, writing each
 * piece out through FormatElement, FormatRtfString and the comment-queue helpers. GetPlanInfo
 * gathers plan and patient-instruction comments, return-visit, exercise, diet and education-form
 * sentences, and the per-diagnosis articulated plans. When visitPlanDXpopulated is set, it holds
 * the comment queues back and merges them with the articulated plans into one RTF document in
 * MungeRTFDocumentsAndRandomText. GetVisitConfidentialInfo writes the newest confidential note
 * only after a database access check for the user named in fieldParameters. GetVitalsInfo writes
 * each standalone vital once, then the vital comments and the vitals addenda. Each writer sets
 * useEncoding to true around its RTF output and back to false afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using FrameworkBO.Util.Observation;
using cyviRix.FrameworkBO.Services.Plan.Models;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects;
using Neo.Core;
using Neo.Database;
using Neo.Framework;
using System.Windows.Forms;
using visitFieldNames = FrameworkBO.Util.DataFormatters.VisitContentSource.FieldNames;
using System.Xml;
using System.Threading.Tasks;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource : ContentSourceBase
    {
        #region Plan
        /// <summary>
        /// Works in four stages: plan comments, patient instructions, a prose plan paragraph built
        /// in planInformation, and then the articulated plans per diagnosis. Comment queues are
        /// either formatted at once or, when visitPlanDXpopulated is true, copied into
        /// returnVisitCommentQueue and instructionNotesQueue and merged at the end. planInformation
        /// is reused: after PlanParagraph is written it is cleared and refilled with diagnosis
        /// text.
        /// </summary>
        private void GetPlanInfo()
        {
            if (!this.NeedsPlan())
            {
                return;
            }
            var planInformation = new StringBuilder("");

            IEntityObjectList<VisitComment> notes = null;

            // These two queues start empty, so the final merge step is skipped unless a pass below
            // fills them.
            Queue commentQueue = new Queue();
            Queue returnVisitCommentQueue = new Queue();
            Queue instructionNotesQueue = new Queue();
            notes = visit.VisitCommentVisit.Find("PlanComment != {0}", null);
            if (notes != null && notes.Count > 0)
            {
                notes.Sort("DisplayOrder", SortDirection.Ascending);
                String previous = "";
                foreach (var note in notes)
                {
                    // SameText only compares with the last text kept, so adjacent repeats are
                    // dropped but a repeat separated by different text is queued again.
                    if (IsNotEmptyString(note.PlanComment) && !SameText(previous, note.PlanComment))
                    {
                        previous = note.PlanComment;
                        // Each kept note adds five items in a fixed order: text, comment uid as a
                        // string, modifier uid, modified date and a flag. The order must stay in
                        // step with whatever reads the queue.
                        commentQueue.Enqueue(note.PlanComment);
                        commentQueue.Enqueue(note.VisitCommentUid.ToString());
                        commentQueue.Enqueue(note.LastModifiedByUid);
                        commentQueue.Enqueue(note.LastModifiedDate);
                        // The flag compares this note's DisplayOrder with 0 when the first sorted
                        // note has order 0, and otherwise with 1. For example, first orders 0,1,2
                        // flag only the order-0 note, and orders 3,4 flag nothing.
                        commentQueue.Enqueue(note.DisplayOrder == (notes[0].DisplayOrder == 0 ? 0 : 1));
                    }
                }

                // The copy is taken before ProcessCommentQueue runs, so the addendum pass gets its
                // own queue whatever the first call does to commentQueue.
                Queue commentAddendumQueue = new Queue(commentQueue);
                this.useEncoding = true;
                // With diagnosis plans populated, the comments are not written here; a copy is
                // held for the merge at the end of this method.
                if (visitPlanDXpopulated)
                {
                    returnVisitCommentQueue = new Queue(commentQueue);
                }
                else
                {
                    this.ProcessCommentQueue(visitFieldNames.PlanComment.ToString(), commentQueue);
                }
                // Addendum notes are produced only for a completed visit.
                if (visit.IsCompleted)
                {
                    this.ProcessCommentAddendumQueue(visitFieldNames.PlanCommentAddendumNotes.ToString(), commentAddendumQueue);
                }
                this.useEncoding = false;
            }
            // This second pass reuses commentQueue, which is emptied first so plan comment
            // entries are not carried into the instruction queue copy.
            commentQueue.Clear();
            notes = visit.VisitCommentVisit.Find("PatientInstruction != null OR DSTComment != null");
            if (notes != null && notes.Count > 0)
            {
                notes.Sort("DisplayOrder", SortDirection.Ascending);
                string previous = "";
                foreach (var note in notes)
                {
                    string instruction = string.Empty;

                    // HTML instructions are used as they are. Otherwise the plain field is wrapped
                    // as RTF if it is not RTF already, then converted to HTML. Either way the DST
                    // comment HTML is appended only while the visit is not completed.
                    if (!string.IsNullOrEmpty(note.PatientInstructionHTML))
                        instruction = note.PatientInstructionHTML + (!string.IsNullOrEmpty(note.DSTCommentHTML) && !visit.IsCompleted ? note.DSTCommentHTML : string.Empty);
                    else
                    {
                        string instructionRTF = note.PatientInstruction;
                        
                        if (!string.IsNullOrEmpty(instructionRTF) && !cyviRix.Framework.RTF.RTF.IsRtf(instructionRTF))
                            instructionRTF = StringConverts.ConvertTextToRtf(instructionRTF);

                        instruction = StringConverts.ConvertRtfToHtml(instructionRTF) + (!string.IsNullOrEmpty(note.DSTCommentHTML) && !visit.IsCompleted ? note.DSTCommentHTML : string.Empty);
                    }

                    // Both paths end in RTF, so the duplicate check and the queue below always
                    // work on RTF text.
                    instruction = StringConverts.ConvertHtmlToRtf(instruction);

                    if (IsNotEmptyString(instruction) && !SameText(previous, instruction))
                    {
                        previous = instruction;
                        commentQueue.Enqueue(instruction);
                        commentQueue.Enqueue(note.VisitCommentUid.ToString());
                        commentQueue.Enqueue(note.LastModifiedByUid);
                        commentQueue.Enqueue(note.LastModifiedDate);
                        commentQueue.Enqueue(note.DisplayOrder == (notes[0].DisplayOrder == 0 ? 0 : 1));
                    }
                }
                Queue commentAddendumQueue = new Queue(commentQueue);
                this.useEncoding = true;
                if (visitPlanDXpopulated)
                {
                    // Same hold-back as the plan comments: the instruction queue is saved for the
                    // merge rather than written under PatientInstruction.
                    instructionNotesQueue = new Queue(commentQueue);
                }
                else
                {
                    this.ProcessCommentQueue(visitFieldNames.PatientInstruction.ToString(), commentQueue);
                }
                if (visit.IsCompleted)
                {
                    this.ProcessCommentAddendumQueue(visitFieldNames.PatientInstructionAddendumNotes.ToString(), commentAddendumQueue);
                }
                this.useEncoding = false;
            }
            var plan = visit.VisitPlanVisitPreferred;
            if (plan != null)
            {
                // The first branch handles a return number with an optional unit. The else-if
                // handles no number but PRN or symptom text. With neither, no return-visit
                // sentence or ReturnVisitTime element is produced.
                if (!plan.IsDBNullValue("ReturnNum"))
                {
                    var returnVisitComment = new System.Text.StringBuilder("");
                    planInformation.Append("A return visit is indicated in " + plan.ReturnNum);
                    if (!plan.IsDBNullValue("ReturnUnitID"))
                    {

                        // ReturnUnitID is one-based, so ID 2 selects returnUnits[1]. IDs outside
                        // the array add no unit word.
                        var number = plan.ReturnUnitID - 1;
                        if ((number >= 0) && (number < returnUnits.Length))
                        {
                            var unit = returnUnits[number];
                            // Any ReturnNum below 2, including 0, takes the singular form.
                            if (plan.ReturnNum < 2) // Remove last 's' from words: days, weeks, months & years
                            {
                                unit = unit.Substring(0, unit.Length - 1);
                            }
                            planInformation.Append(" " + unit);
                            // returnVisitComment repeats the sentence parts without the "A return
                            // visit is indicated in" lead-in, for the separate ReturnVisitTime
                            // element.
                            returnVisitComment.Append(plan.ReturnNum + " " + unit);
                        }
                    }
                    if (!plan.IsDBNullValue("PrnText"))
                    {
                        if ((plan.PrnText?.Trim() ?? string.Empty).Length > 0)
                        {
                            planInformation.Append(" " + plan.PrnText.Trim());
                            returnVisitComment.Append(" " + plan.PrnText.Trim());
                        }
                    }
                    if (!plan.IsDBNullValue("SymptomText"))
                    {
                        if ((plan.SymptomText?.Trim() ?? string.Empty).Length > 0)
                        {
                            // Only "symp" followed by a space is expanded, so "symp worsen"
                            // becomes "symptoms worsen", but a trailing "symp" stays as it is.
                            planInformation.Append(" " + plan.SymptomText.Trim().Replace("symp ", "symptoms "));
                            returnVisitComment.Append(" " + plan.SymptomText.Trim().Replace("symp ", "symptoms "));
                        }
                    }

                    this.FormatElement(visitFieldNames.ReturnVisitTime.ToString(), returnVisitComment.ToString());
                    planInformation.Append(".  ");
                }
                else if ((!plan.IsDBNullValue("PrnText") && (plan.PrnText?.Trim() ?? string.Empty).Length > 0) || (!plan.IsDBNullValue("SymptomText") && (plan.SymptomText?.Trim() ?? string.Empty).Length > 0))
                {
                    var returnVisitComment = new System.Text.StringBuilder("");
                    planInformation.Append("A return visit is indicated ");
                    if (!plan.IsDBNullValue("PrnText"))
                    {
                        if ((plan?.PrnText?.Trim() ?? string.Empty).Length > 0)
                        {
                            planInformation.Append(plan.PrnText.Trim());
                            returnVisitComment.Append(plan.PrnText.Trim());
                        }
                    }
                    if (!plan.IsDBNullValue("SymptomText"))
                    {
                        if ((plan.SymptomText?.Trim() ?? string.Empty).Length > 0)
                        {
                            planInformation.Append(" " + plan.SymptomText.Trim().Replace("symp ", "symptoms "));
                            returnVisitComment.Append(" " + plan.SymptomText.Trim().Replace("symp ", "symptoms "));
                        }
                    }
                    this.FormatElement(visitFieldNames.ReturnVisitTime.ToString(), returnVisitComment.ToString());
                    planInformation.Append(".  ");
                }

                // The exercise sentence needs both a style and at least one exercise row.
                if (!plan.IsDBNullValue("ExcerciseStyleID") && (plan.VisitExerciseVisit != null) && (plan.VisitExerciseVisit.Count > 0))
                {
                    var exercises = new ArrayList();
                    foreach (var recommendation in plan.VisitExerciseVisit)
                    {
                        // When the column named by _fieldName is null, the linked Exercise record
                        // supplies the name; otherwise the row's own Name is used.
                        if (recommendation.IsDBNullValue(_fieldName))
                        {
                            exercises.Add(recommendation.Exercise.Name);
                        }
                        else
                        {
                            exercises.Add(recommendation.Name);
                        }
                    }
                    // Style 1 gives "... exercise is recommended"; every other style gives "...
                    // exercise is limited to ...".
                    if (plan.ExcerciseStyleID == 1)
                    {
                        planInformation.Append(Capitalize(CommaSeparatedList(exercises, " and ")) + " exercise is recommended.  ");
                    }
                    else
                    {
                        planInformation.Append(Capitalize(this.possessive) + " exercise is limited to " +
                            CommaSeparatedList(exercises, " and ") + ".  ");
                    }
                }
                var diets = new ArrayList();
                if ((plan.VisitDietVisit != null) && (plan.VisitDietVisit.Count > 0))
                {
                    foreach (var recommendation in plan.VisitDietVisit)
                    {
                        if (recommendation.IsDBNullValue(_fieldName))
                        {
                            diets.Add(recommendation.Diet.Name);
                        }
                        else
                        {
                            diets.Add(recommendation.Name);
                        }
                    }
                }
                // diets stays empty when the plan has no diet rows, which suppresses the diet
                // sentence.
                if (diets.Count > 0)
                {
                    planInformation.Append(Capitalize(this.subjectPronoun) + " was advised to be on a " + CommaSeparatedList(diets, " and ") + " diet.  ");
                }
            }
            if ((this.visit.VisitEduFormVisit != null) && (this.visit.VisitEduFormVisit.Count > 0))
            {
                var eduForms = new ArrayList();
                foreach (var eduForm in this.visit.VisitEduFormVisit)
                {
                    // Only forms with a PrintedDate are listed. The name comes from the linked
                    // EduForm when there is one, else from the row itself, and it is quoted with
                    // any notes after it.
                    if (!eduForm.IsDBNullValue("PrintedDate"))
                    {
                        if (IsNotEmptyString(eduForm.Notes))
                        {
                            if (eduForm.EduForm == null)
                            {
                                eduForms.Add("'" + eduForm.Name + "' " + eduForm.Notes);
                            }
                            else
                            {
                                eduForms.Add("'" + eduForm.EduForm.Name + "' " + eduForm.Notes);
                            }
                        }
                        else if (eduForm.EduForm == null)
                        {
                            eduForms.Add("'" + eduForm.Name + "'");
                        }
                        else
                        {
                            eduForms.Add("'" + eduForm.EduForm.Name + "'");
                        }

                    }
                }
                // One form reads "this form"; two or more read "these forms". With none, nothing
                // is added.
                if (eduForms.Count == 1)
                {
                    planInformation.Append(Capitalize(this.subjectPronoun) + " was given this form:  " + CommaSeparatedList(eduForms, " and ") + ".  ");

                }
                else if (eduForms.Count > 0)
                {
                    planInformation.Append(Capitalize(this.subjectPronoun) + " was given these forms:  " + CommaSeparatedList(eduForms, " and ") + ".  ");
                }
            }

            // PlanParagraph is written even when no sentence was built, in which case it gets an
            // empty string.
            this.FormatElement(visitFieldNames.PlanParagraph.ToString(), planInformation.ToString());

            if (visitPlanDXs!=null && visitPlanDXs.Count > 0 &&  (visitPlanDXpopulated))
            {
                // Held-back comments are merged after the plans whenever any exist.
                bool handleReturnComment = returnVisitCommentQueue.Count > 0 || instructionNotesQueue.Count > 0;
                // From here planInformation holds the articulated plans, one diagnosis heading and
                // its plan text per entry.
                planInformation.Clear();
                foreach (VisitPlanDiagnosisListItem listItem in visitPlanDXs)
                {
                    var dynamicProcedureNote = listItem.Diagnosis;
                    // Excluded diagnoses add nothing.
                    if (!dynamicProcedureNote.Exclude)
                    {
                        string articulatedPlan = null;
                        if (IsNotEmptyString(dynamicProcedureNote.DataXML) && !dynamicProcedureNote.IsEmpty())
                        {
                            articulatedPlan = DpnTextFormatter.GetDynamicProcedureNote(dynamicProcedureNote.DataXML, false, false, false, false);
                        }
                        var diagnosis = new VisitDiagnosisFactory(objectContext).FindObject(dynamicProcedureNote.VisitDiagnosisUid);

                        // A missing or unnamed diagnosis gets the Not_Otherwise_Specified heading.
                        // It is skipped only when it has no plan text and no held-back comments,
                        // so held comments can still be placed under that heading.
                        if (diagnosis == null || string.IsNullOrEmpty(diagnosis.Name))
                        {
                            if (string.IsNullOrEmpty(articulatedPlan) && returnVisitCommentQueue.Count < 1 && instructionNotesQueue.Count < 1)
                                continue;

                            planInformation.Append(Not_Otherwise_Specified + "<newline/>");
                        }
                        else
                        {
                            // A named diagnosis without plan text is left out entirely.
                            if (string.IsNullOrEmpty(articulatedPlan))
                                continue;
                            planInformation.Append(diagnosis.Name + newlineInXml);
                        }
                        // articulatedPlan may be null here, which StringBuilder.Append treats as
                        // nothing to add.
                        planInformation.Append(articulatedPlan);
                    }
                }
                if (planInformation.Length > 0 || handleReturnComment)
                {
                    // With held-back comments, the plans and the comment RTF go through
                    // MungeRTFDocumentsAndRandomText, which writes ArticulatedPlanText itself.
                    // Without them, the plan text is written directly.
                    if (handleReturnComment)
                    {
                        string planRTFComment = "";
                        string instructionsRTF = "";
                        if (returnVisitCommentQueue.Count > 0)
                        {
                            planRTFComment = ProcessCommentQueue(returnVisitCommentQueue);
                        }

                        if (instructionNotesQueue.Count > 0)
                        {
                            instructionsRTF = ProcessCommentQueue(instructionNotesQueue); 
                        }
                        MungeRTFDocumentsAndRandomText(planInformation.ToString(), planRTFComment, instructionsRTF);

                    }
                    else //Not handle Return Comment
                    {
                        this.FormatElement(visitFieldNames.ArticulatedPlanText.ToString(), planInformation.ToString());
                    }
                }

                // The addendum element is written whenever this branch runs, even if no plan text
                // was produced.
                this.FormatElement(visitFieldNames.ArticulatedPlanTextAddendumNotes.ToString(), this.ProcessPlanNOWAddendum());
            }
            else //Not handling Dynamic procedureNote
            {
                // Without diagnosis plans, any held-back comments are still merged, with no
                // preceding text.
                if (returnVisitCommentQueue.Count > 0 || instructionNotesQueue.Count > 0)
                {
                    string planRTFComment = "";
                    string instructionsRTF = "";
                    if (returnVisitCommentQueue.Count > 0)
                        planRTFComment = ProcessCommentQueue(returnVisitCommentQueue);

                    if (instructionNotesQueue.Count > 0)
                        instructionsRTF = ProcessCommentQueue(instructionNotesQueue);
                    MungeRTFDocumentsAndRandomText(string.Empty,planRTFComment, instructionsRTF);
                }
            }
        }

        /// <summary>
        /// Returns without output if both documents are empty or either non-empty one fails
        /// ValidRtf. Otherwise it combines firstDoc, then secondDoc, then the plain form of
        /// preceedingText into one RichTextBox. The result is sent to FormatRtfString under
        /// ArticulatedPlanText.
        /// </summary>
        private void MungeRTFDocumentsAndRandomText(string preceedingText, string firstDoc, string secondDoc)
        {
            if ((String.IsNullOrEmpty(firstDoc) && String.IsNullOrEmpty(secondDoc)) ||
               (firstDoc?.Length > 0 && !ValidRtf(firstDoc)) ||
               (secondDoc?.Length > 0 && !ValidRtf(secondDoc)))
            {
                return;
            }
            // The RichTextBox work runs on a separate single-threaded apartment thread and is
            // waited on synchronously, so the caller sees FormatRtfString finish before this
            // method returns.
            Exception staError = null;
            // RichTextBox and its Copy and Paste use the Windows clipboard, which needs a
            // single-threaded apartment thread. That is why this work cannot run on an arbitrary
            // calling thread.
            var staThread = new System.Threading.Thread(() =>
           {
               try
               {
               using (RichTextBox tb = new RichTextBox())
               {

                   if (firstDoc?.Length > 0)
                   {
                       using (RichTextBox rtb = new RichTextBox())
                       {
                           rtb.Rtf = firstDoc;

                           string rtfContent = rtb.Rtf.ToString();
                           // The paragraph mark goes just before the final closing brace so a line
                           // break separates the first document from the second. For example,
                           // "{\rtf1 ... text}" becomes "{\rtf1 ... text\par\r\n}".
                           int lastClosingBrace = rtfContent.LastIndexOf("}");
                           string newRTF = rtfContent.Insert(lastClosingBrace, "\\par\r\n");
                           rtb.Rtf = newRTF;

                           rtb.SelectAll();
                           rtb.Copy();
                           tb.Paste();
                       }

                   }
                   if (secondDoc?.Length > 0)
                   {
                       using (RichTextBox rtb = new RichTextBox())
                       {
                           rtb.Rtf = secondDoc;
                           rtb.SelectAll();
                           rtb.Copy();
                           tb.Paste();
                       }
                   }
                   // The caret moves to the start, so text inserted next lands above both pasted
                   // documents.
                   tb.SelectionStart = 0;
                   tb.SelectionLength = 0;
                   // IndexOf finds only the first Not_Otherwise_Specified heading; any later one
                   // stays inside the surrounding text.
                   int notOtherwiseSpecifiedIndex = preceedingText.IndexOf(Not_Otherwise_Specified);
                   if (notOtherwiseSpecifiedIndex >= 0)
                   {
                       // The heading is inserted at the top, directly above the pasted comment
                       // documents, so those comments read as falling under it.
                       tb.SelectedText = Not_Otherwise_Specified + "\r\n";
                        // When the heading opens preceedingText, everything after it is appended
                        // below the comments. Otherwise, text before the heading goes above it and
                        // text after it goes to the end, if there is any.
                        if (notOtherwiseSpecifiedIndex == 0)
                       {
                           tb.SelectionStart = tb.TextLength;

                           tb.SelectedText = "\r\n" + RemoveMarkup(preceedingText.Substring(Not_Otherwise_Specified.Length));
                        }
                        else
                        {
                            tb.SelectionStart = 0;
                            tb.SelectedText = RemoveMarkup(preceedingText.Substring(0, notOtherwiseSpecifiedIndex));
                            if (notOtherwiseSpecifiedIndex + Not_Otherwise_Specified.Length < preceedingText.Length)
                            {
                                tb.SelectionStart = tb.TextLength;
                                tb.SelectedText = "\r\n" + RemoveMarkup(preceedingText.Substring(notOtherwiseSpecifiedIndex + Not_Otherwise_Specified.Length));
                            }
                        }
                   }
                   else
                   {
                       // Without the heading, the whole plan text goes above the pasted documents
                       // followed by a line break.
                       tb.SelectedText = RemoveMarkup(preceedingText) + "\r\n";
                   }
                   this.useEncoding = true;
                   this.FormatRtfString(tb.Rtf, visitFieldNames.ArticulatedPlanText.ToString(), visit.VisitUid.ToString());
                   this.useEncoding = false;
               }
               }
               catch (Exception ex)
               {
                   // The exception is captured rather than left to end the STA thread, so it can
                   // be rethrown on the caller's thread after Join.
                   staError = ex;
               }
           });
            staThread.SetApartmentState(System.Threading.ApartmentState.STA);
            staThread.Start();
            // Join blocks until the thread finishes, so output and any error are complete before
            // this method returns.
            staThread.Join();
            if (staError != null)
                throw new AggregateException(staError);
        }

        /// <summary>
        /// Drops the bold tags and turns newlineInXml into CRLF, producing plain text for the
        /// RichTextBox. Other markup stays as it is.
        /// </summary>
        private string RemoveMarkup(String input)
        {
            return input.Replace("<bold>", "").Replace("</bold>", "").Replace(newlineInXml, "\r\n");
        }
        /// <summary>
        /// Writes the confidential note only if fieldParameters names a user for the
        /// VisitConfidentialNote field and the IsUserAllowedAccess command returns true. A blank
        /// user value ends the method without output.
        /// </summary>
        private void GetVisitConfidentialInfo()
        {
            if (!this.NeedsConfidentialNote())
            {
                return;
            }
            if (this.fieldParameters != null)
            {
                var parameters = new XmlDocument();
                // fieldParameters is wrapped in a Root element so several sibling Field elements
                // load as one XML document.
                parameters.LoadXml("<Root>" + this.fieldParameters + "</Root>");

                XmlNodeList fields = parameters.SelectNodes("Root/Field");
                if (fields == null || fields.Count < 1)
                {
                    return;
                }
                Guid userUid = default(Guid);
                foreach (XmlNode field in fields)
                {
                    XmlAttribute fieldName = field.Attributes[_fieldName];
                    if (fieldName != null && fieldName.Value == visitFieldNames.VisitConfidentialNote.ToString())
                    {
                        if (string.IsNullOrWhiteSpace(field.InnerText))
                        {
                            return;
                        }
                        // The field text must be a GUID string; any other text makes the Guid
                        // constructor throw.
                        userUid = new Guid(field.InnerText);
                        break;
                    }
                }
                var cmd = new DbObjectContextCommand("IsUserAllowedAccess");
                cmd.AddParameter("@UserUid", userUid);
                cmd.AddParameter("@VisitUid", visit.VisitUid);
                // The scalar result is cast straight to bool; false means the note is not written.
                bool allowAccess = (bool)objectContext.ExecuteScalar(cmd);
                if (!allowAccess)
                {
                    return;
                }
                var notes = this.visit.VisitCommentExtensionVisit;
                var noteInfo = GetMostRecentNote(notes.ConfidentialNote);
                if (noteInfo.Count > 0)
                {
                    this.useEncoding = true;
                    // The author uid and change date go to FormatRtfString only for a completed
                    // visit; otherwise Guid.Empty and DateTime.MinValue are passed instead.
                    if (visit.IsCompleted)
                    {
                        FormatRtfString((string)noteInfo[0], visitFieldNames.VisitConfidentialNote.ToString(), notes.VisitUid.ToString(), (Guid)noteInfo[2], (DateTime)noteInfo[1], false);
                    }
                    else
                    {
                        FormatRtfString((string)noteInfo[0], visitFieldNames.VisitConfidentialNote.ToString(), notes.VisitUid.ToString(), Guid.Empty, DateTime.MinValue, false);
                    }
                    this.useEncoding = false;
                }
            }
        }
        /// <summary>
        /// Returns an empty list or exactly three items: RTF text, change date and author Guid, at
        /// indexes 0, 1 and 2 as GetVisitConfidentialInfo reads them. Null or empty input returns
        /// the empty list before any XML is parsed.
        /// </summary>
        private ArrayList GetMostRecentNote(string documentText)
        {
            ArrayList returnValues = new ArrayList();
            string rtf = string.Empty;
            string changedBy = string.Empty;
            XmlDocument doc = new XmlDocument();
            if (documentText == null || documentText.Length == 0)
            {
                return returnValues;
            }
            doc.LoadXml(documentText);
            DateTime changeDate = DateTime.MinValue;
            // "Notes//Note" matches Note elements at any depth below the root Notes element.
            XmlNodeList notes = doc.SelectNodes("Notes//Note");
            foreach (XmlNode note in notes)
            {
                XmlAttribute noteDate = note.Attributes["ChangeDate"];
                XmlAttribute noteChangedBy = note.Attributes["ChangedBy"];
                // Notes missing either attribute are ignored.
                if (noteDate != null && noteChangedBy != null)
                {
                    // DateTime.Parse reads the date with the current culture and throws on text it
                    // cannot parse.
                    DateTime newDate = DateTime.Parse(noteDate.Value);
                    // The comparison is strict, so of two notes with the same newest date the
                    // earlier one in document order wins.
                    if (newDate > changeDate)
                    {
                        // A single trailing CRLF is trimmed from the note text.
                        if (note.InnerText.EndsWith("\r\n"))
                        {
                            rtf = note.InnerText.Substring(0, note.InnerText.Length - 2);
                        }
                        else
                        {
                            rtf = note.InnerText;
                        }
                        changedBy = noteChangedBy.Value;
                        changeDate = newDate;
                    }
                }
            }
            // If the newest dated note has empty text, rtf ends empty and the list is returned
            // empty, even when older notes had text.
            if (rtf.Length > 0)
            {
                returnValues.Add(rtf);
                returnValues.Add(changeDate);
                // ChangedBy must be a GUID string, or the Guid constructor throws.
                returnValues.Add(new Guid(changedBy));
            }
            return returnValues;
        }

        #endregion

        #region Vitals

        /// <summary>
        /// Writes each standalone vital element once and then the vital comments. If any order
        /// carries addendum notes, it also writes a VitalsAddendumNotes element with the formatted
        /// notes and their history.
        /// </summary>
        private void GetVitalsInfo()
        {
            if (!this.NeedsVitals())
            {
                return;
            }            
            var addendumNotes = new System.Text.StringBuilder("");
            // Collects the orders whose addenda are written, so FormatAddendumHistory can list
            // them.
            IEntityObjectList<ObservationOrder> orders = ObjectContext.EntityMapFactory.CreateEntityList<ObservationOrder>();

            var vitalOrders = visit.ObservationOrderVisit.Find("ResultStatusID", null);
            // Newest orders come first, and formattedVitals keeps the first value written per
            // element. So each vital shows its value from the most recently modified order.
            vitalOrders.Sort("LastModifiedDate", SortDirection.Descending);
            var formattedVitals = new Dictionary<string, bool>();
            if (vitalOrders.Count > 0)
            {
                foreach (ObservationOrder order in vitalOrders)
                {
                    // GAF observations and orders marked for delete add neither vitals nor
                    // addenda.
                    if (order.ObservationUid == SystemGuid.GAFObservation || order.IsDelete)
                    {
                        continue;
                    }

                    var values = order.ObservationValueObservationOrder.RelatedEntityObjects;
                    foreach (ObservationValue value in values)
                    {
                        string formattedValue = ObservationFormatter.FormatValue(value, false, true, true);
                        // Both the standard and the metric form are computed, and
                        // rpnOptions.VitalsAsMetrics chooses between them. A null rpnOptions means
                        // the standard form.
                        string formattedMetricValue = ObservationFormatter.FormatValue(value, true, true, true);
                        string vitalName = null;
                        bool alreadyFormatted = false;
                        if (standaloneVitals.TryGetValue(value.ObservationItemUid, out vitalName))
                        {
                            string prefix = "";
                            // User-defined items get "VitalsCustom" in front. Other names get
                            // "Vitals" unless they already start with it, so "Pulse" becomes
                            // "VitalsPulse" while "VitalsBMI" stays "VitalsBMI".
                            if (value.ObservationItem.UserDefined == 1)
                            {
                                prefix = "VitalsCustom";
                            }
                            else if (!vitalName.StartsWith("Vitals"))
                            {
                                prefix = "Vitals";
                            }
                            if (!formattedVitals.TryGetValue(prefix + vitalName, out alreadyFormatted))
                            {
                                if (rpnOptions != null && rpnOptions.VitalsAsMetrics)
                                {
                                    this.FormatElement(prefix + vitalName, formattedMetricValue);
                                }
                                else
                                {
                                    this.FormatElement(prefix + vitalName, formattedValue);
                                }
                                formattedVitals.Add(prefix + vitalName, true);
                            }
                        }
                    }

                    // Orders with addendum notes add an entry and are kept for the history,
                    // whether or not their values were written above.
                    if (order.AddendumNotes != null)
                    {
                        List<string> vitalValues = ExtractVitals(order, "Vitals", System.Environment.NewLine);
                        if (vitalValues.Count > 0)
                        {
                            vitalValues = SortVitalsBasedOnUIOrder(vitalValues);
                        }
                        // Vital text, if any, is joined and followed by eight spaces, then
                        // "Collected " and the perform time when one is set. For example, "BP
                        // 120/80" becomes "BP 120/80        Collected <time>".
                        var vitals = (vitalValues.Count > 0 ? String.Join("", vitalValues.ToArray()) + "        " : "") + "Collected ";
                        if (order.PerformDateTime.HasValue)
                            vitals += order.PerformDateTime.ToString(dateFormatNumbersTimeSecs);

                        addendumNotes.Append(FormatAddendaEntry(vitals, order.AddendumNotes));
                        orders.Add(order);
                    }
                }
            }

            var commentQueue = new Queue();
            commentQueue.Clear();
            // Vital comments use the same five-item queue and adjacent-duplicate rule as the plan
            // comments. Unlike those, they are never held back and are always written at once.
            var orderComments = visit.VisitCommentVisit.Find("VitalComment != {0}", null);
            if (orderComments != null && orderComments.Count > 0)
            {
                orderComments.Sort("DisplayOrder", SortDirection.Ascending);
                string previous = "";
                foreach (var note in orderComments)
                {
                    if (IsNotEmptyString(note.VitalComment) && !SameText(previous, note.VitalComment))
                    {
                        previous = note.VitalComment;
                        commentQueue.Enqueue(note.VitalComment);
                        commentQueue.Enqueue(note.VisitCommentUid.ToString());
                        commentQueue.Enqueue(note.LastModifiedByUid);
                        commentQueue.Enqueue(note.LastModifiedDate);
                        commentQueue.Enqueue(note.DisplayOrder == (orderComments[0].DisplayOrder == 0 ? 0 : 1));
                    }
                }

                // The copy gives the addendum pass its own queue, independent of the
                // ProcessCommentQueue call.
                Queue commentAddendumQueue = new Queue(commentQueue);
                this.useEncoding = true;
                this.ProcessCommentQueue(visitFieldNames.VitalsComment.ToString(), commentQueue);
                if (visit.IsCompleted)
                {
                    this.ProcessCommentAddendumQueue(visitFieldNames.VitalsCommentAddendumNotes.ToString(), commentAddendumQueue);
                }
                this.useEncoding = false;
            }

            // The addendum element is written only when at least one order contributed an entry.
            if (addendumNotes.Length > 0)
            {
                this.FormatElement(visitFieldNames.VitalsAddendumNotes.ToString(), FormatAddendumNotes(
                    addendumNotes.ToString()) + System.Environment.NewLine + FormatAddendumHistory(orders));
            }
        }
        #endregion
    }
}

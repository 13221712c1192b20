/*
 * Builds the diagnosis part of a visit document by writing XML elements through the shared writer:
 * diagnosis comments, plain and coded diagnosis lists, per-diagnosis procedure and medication
 * paragraphs, numbered code fields, addendum notes and, when required, a DSM axis summary.
 * GetDXInfo drives the work and calls MagicallyCreateDiagnosisStrings once per diagnosis for its
 * name and code strings, then FormatAxisLists to place it in axis buckets. Accumulator lists and
 * one reused StringBuilder carry text from the per-diagnosis loop to the output steps after it. In
 * this file the class field useEncoding is switched on only around the two comment-queue calls and
 * is reset right after them.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Neo.Core;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
    public partial class VisitContentSource : ContentSourceBase
    {
        #region Diagnosis

        /// <summary>
        /// Writes nothing unless NeedsDX() approves. Diagnoses are processed in DisplayOrder, so
        /// every list and paragraph follows that order. Each diagnosis can feed several parallel
        /// lists, one per output variant, and these lists become elements only after the loop ends.
        /// </summary>
        private void GetDXInfo()
        {
            if (!NeedsDX()) return;

            // Read once so that the loop, which fills the axis buckets, and the DSM block after
            // it, which emits them, agree on whether DSM output is wanted.
            var needsDSM = NeedsDSMDX();
            // Collects addendum entries from every diagnosis; they are written as a single element
            // after the loop.
            var addenda = new StringBuilder("");

            // Parallel accumulators: dxList holds names, dxListBoth holds code plus name, the
            // ICD-9 and ICD-10 lists hold the per-standard variants, and CodesOnly1, 2 and 3 hold
            // the combined, ICD-9 and ICD-10 codes respectively.
            ArrayList dxList = new ArrayList();
            ArrayList dxListICD9 = new ArrayList();
            ArrayList dxListICD10 = new ArrayList();
            ArrayList dxListBoth = new ArrayList();
            ArrayList dxListCodesOnly1 = new ArrayList();
            ArrayList dxListCodesOnly2 = new ArrayList();
            ArrayList dxListCodesOnly3 = new ArrayList();
            ArrayList dxListValidationCode = new ArrayList();

            // Axis buckets, each kept in a form with codes and a form without them, filled only
            // through FormatAxisLists.
            ArrayList axisIList = new ArrayList();
            ArrayList axisIListWithCodes = new ArrayList();
            ArrayList axisIIList = new ArrayList();
            ArrayList axisIIListWithCodes = new ArrayList();
            ArrayList axisIIIList = new ArrayList();
            ArrayList axisIIIListWithCodes = new ArrayList();

            // Scratch lists that hold one diagnosis at a time; they are emptied once that
            // diagnosis's paragraph is written.
            ArrayList proceduresPerformed = new ArrayList();
            ArrayList proceduresOrdered = new ArrayList();
            ArrayList medications = new ArrayList();

            IEntityObjectList<VisitComment> vcl = null;
            // Only comments whose DXComment is not null are fetched.
            vcl = visit.VisitCommentVisit.Find("DXComment != {0}", null);
            if (vcl != null && vcl.Count > 0)
            {
                // Sorting first means the duplicate check below compares each comment with the one
                // kept before it in display order, and it makes vcl[0] the comment with the lowest
                // DisplayOrder.
                vcl.Sort("DisplayOrder", SortDirection.Ascending);
                var lastdx = "";
                var commentData = new Queue();
                foreach (var vc in vcl)
                {
                    // Skips empty text and any comment whose text matches the one just kept, so a
                    // run of identical comments yields one entry; the same text coming back after
                    // a different comment is kept again.
                    if (IsNotEmptyString(vc.DXComment) && !SameText(lastdx, vc.DXComment))
                    {
                        lastdx = vc.DXComment;
                        // Each kept comment adds five items in a fixed order (text, uid string,
                        // modifier, modified date, flag), and the queue processors read them in
                        // these groups of five.
                        commentData.Enqueue(vc.DXComment);
                        commentData.Enqueue(vc.VisitCommentUid.ToString());
                        commentData.Enqueue(vc.LastModifiedByUid);
                        commentData.Enqueue(vc.LastModifiedDate);
                        // The flag is true for the comment at the list's starting position:
                        // DisplayOrder 0 when the lowest order is 0, otherwise DisplayOrder 1.
                        // With orders 0,1,2 or 1,2,3 only the first comment is flagged; with
                        // orders 2,3 none is.
                        commentData.Enqueue(vc.DisplayOrder == (vcl[0].DisplayOrder == 0 ? 0 : 1));
                    }
                }
                // The Queue copy constructor puts the same items into a new queue, so the addendum
                // pass gets the same five-item groups no matter how the first pass consumes its
                // queue.
                var commentAddendumData = new Queue(commentData);
                // useEncoding stays on only for these two calls and is switched off right after
                // them.
                useEncoding = true;
                ProcessCommentQueue(FieldNames.DXComment.ToString(), commentData);
                // Comment addendum notes are emitted only for completed visits.
                if (visit.IsCompleted) 
                    ProcessCommentAddendumQueue(FieldNames.DXCommentAddendumNotes.ToString(), commentAddendumData);
                useEncoding = false;
            }

            if (visit.VisitDiagnosisVisit != null && visit.VisitDiagnosisVisit.Count > 0)
            {
                // Medications are sorted once here and then scanned again for every diagnosis.
                var rvml = visit.RelVisitMedicationVisit.GetSortedList("MedicationSIG.FullTextSIG", SortDirection.Ascending);
                // Builds the association paragraph across all diagnoses; the same builder is
                // reused for later texts once this paragraph is written.
                var sb = new StringBuilder("");

                IEntityObjectList<VisitDiagnosis> dxlist = visit.VisitDiagnosisVisit.GetSortedList("DisplayOrder", SortDirection.Ascending);
                foreach (VisitDiagnosis dx in dxlist)
                {
                    string type = "";
                    // When a type label is present it carries its own trailing space, so it can be
                    // placed directly before the code or name.
                    if (dx.VisitDiagnosisTypeNull != null)
                        type = dx.VisitDiagnosisType + " ";

                    string icd9Code;
                    string code, icd10Code, dxCode, valCode;
                    string name;

                    // The combined code comes back padded with a space on each side, so type +
                    // code + name needs no extra separator, while the ICD-9 and ICD-10 codes come
                    // back trimmed and are spaced explicitly below.
                    MagicallyCreateDiagnosisStrings(dx, out name, out code, out icd9Code, out icd10Code, out valCode);

                    // A diagnosis with notes takes this branch even when its name is empty; a
                    // diagnosis without notes needs a non-empty name to enter any list.
                    if (IsNotEmptyString(dx.Notes) && dx.Diagnosis != null)
                    {
                        // The notes are combined with the addendum notes and modification details,
                        // then wrapped in parentheses and appended after the name.
                        string notes = Parenthesize(FormatNotesString(dx.Notes, dx.AddendumNotes, dx.IsAddendum, dx.LastModifiedByUid, dx.LastModifiedDate));
                        
                        // Every list entry passes through FormatWithDelete with the diagnosis's
                        // IsDelete flag, so each variant reflects the same delete state.
                        dxList.Add(FormatWithDelete(type + name + notes, dx.IsDelete));
                        dxListBoth.Add(FormatWithDelete(type + code + name + notes, dx.IsDelete));

                        if (!string.IsNullOrEmpty(icd9Code))
                        {
                            dxListICD9.Add(FormatWithDelete(type + " " + icd9Code + " " + name + notes, dx.IsDelete));
                            dxListCodesOnly2.Add(FormatWithDelete(icd9Code, dx.IsDelete));
                        }

                        if (!string.IsNullOrEmpty(icd10Code))
                        {
                            dxListICD10.Add(FormatWithDelete(type + " " + icd10Code + " " + name + notes, dx.IsDelete));
                            dxListCodesOnly3.Add(FormatWithDelete(icd10Code, dx.IsDelete));
                        }

                        // The axis buckets receive the same texts with notes that go into dxList
                        // and dxListBoth.
                        FormatAxisLists(needsDSM, dx, FormatWithDelete(type + name + notes, dx.IsDelete), FormatWithDelete(type + code + name + notes, dx.IsDelete), axisIList, axisIListWithCodes, axisIIList, axisIIListWithCodes, axisIIIList, axisIIIListWithCodes);

                        if (code.Length > 0)
                            dxListCodesOnly1.Add(FormatWithDelete(code, dx.IsDelete));

                        if (valCode.Length > 0)
                            dxListValidationCode.Add(FormatWithDelete(valCode, dx.IsDelete));
                    }
                    else if (dx.Diagnosis != null && IsNotEmptyString(name))
                    {
                        dxList.Add(FormatWithDelete(type + name, dx.IsDelete));
                        
                        if (code.Length > 0)
                        {
                            dxListCodesOnly1.Add(FormatWithDelete(code, dx.IsDelete));
                            
                            if (valCode.Length > 0)
                                dxListValidationCode.Add(FormatWithDelete(valCode, dx.IsDelete));

                            dxListBoth.Add(FormatWithDelete(type + code + name, dx.IsDelete));
                            FormatAxisLists(needsDSM, dx, FormatWithDelete(type + name, dx.IsDelete), FormatWithDelete(type + code + name, dx.IsDelete), axisIList, axisIListWithCodes, axisIIList, axisIIListWithCodes, axisIIIList, axisIIIListWithCodes);
                        }
                        else
                        {
                            // Without a code, the coded variants fall back to the plain type +
                            // name text, so the Both list and the axis lists with codes still
                            // include this diagnosis.
                            dxListBoth.Add(FormatWithDelete(type + name, dx.IsDelete));
                            FormatAxisLists(needsDSM, dx, FormatWithDelete(type + name, dx.IsDelete), FormatWithDelete(type + name, dx.IsDelete), axisIList, axisIListWithCodes, axisIIList, axisIIListWithCodes, axisIIIList, axisIIIListWithCodes);
                        }

                        if (!string.IsNullOrEmpty(icd9Code))
                        {
                            dxListICD9.Add(FormatWithDelete(type + " " + icd9Code + " " + name, dx.IsDelete));
                            dxListCodesOnly2.Add(FormatWithDelete(icd9Code, dx.IsDelete));
                        }

                        if (!string.IsNullOrEmpty(icd10Code))
                        {
                            dxListICD10.Add(FormatWithDelete(type + " " + icd10Code + " " + name, dx.IsDelete));
                            dxListCodesOnly3.Add(FormatWithDelete(icd10Code, dx.IsDelete));
                        }
                      
                    }

                    // Addenda are gathered for any diagnosis that has a linked Diagnosis, addendum
                    // notes and a non-empty code description, regardless of which list branch ran
                    // above.
                    if (dx.AddendumNotes != null && dx.Diagnosis != null && IsNotEmptyString(dx.Diagnosis.CodeDescription))
                        addenda.Append(FormatAddendaEntry(dx.Diagnosis.CodeDescription, dx.AddendumNotes));

                    //load procedures
                    if (dx.Diagnosis != null)
                    {
                        // Procedures and medications are collected for every diagnosis with a
                        // linked Diagnosis, even one that produced no list entry.
                        var sortedVPDList = dx.VisitProcedureDiagnosisVisitDiagnosis.GetSortedList("DisplayOrder", SortDirection.Ascending);

                        foreach (VisitProcedureDiagnosis vpd in sortedVPDList)
                        {
                            var dxSeqNum = 0;
                            if (vpd.VisitDiagnosis != null)
                                dxSeqNum = vpd.VisitDiagnosis.DisplayOrder;

                            // Links whose diagnosis is missing or has DisplayOrder 0 are skipped.
                            // Otherwise the order serves as a reference number: a procedure tied
                            // to the diagnosis with DisplayOrder 2 becomes '<tab/>(2) ' followed
                            // by the procedure name.
                            if (dxSeqNum != 0)
                            {
                                var proc = vpd.VisitProcedure.Name;
                                if (vpd.VisitProcedure.IsPerformed)
                                    proceduresPerformed.Add("<tab/>(" + dxSeqNum + ") " + proc);
                                else
                                    proceduresOrdered.Add("<tab/>(" + dxSeqNum + ") " + proc);
                            }
                        }

                        // A medication is added once for each RelMedicationDiagnosis link that
                        // EqualsDiagnosis matches to this diagnosis, prefixed with tableSeparator.
                        for (var i = 0; i < rvml.Count; i++)
                        {
                            RelVisitMedication rvm = (RelVisitMedication)rvml[i];
                            if (rvm.MedicationSIG != null && rvm.MedicationSIG.RelMedicationDiagnosisMedicationSIG != null &&
                                rvm.MedicationSIG.RelMedicationDiagnosisMedicationSIG.Count >= 1)
                            {
                                var rmd = rvm.MedicationSIG.RelMedicationDiagnosisMedicationSIG;
                                foreach (RelMedicationDiagnosis rv in rmd)
                                {
                                    if (rv.EqualsDiagnosis(dx))
                                    {
                                        medications.Add(tableSeparator + FormatMedication(rvm.MedicationSIG, rvm, rvm.IsDelete, false, null, true, false));
                                    }
                                }
                            }
                        }

                        // A bold heading for the diagnosis, followed by its notes, is written only
                        // when at least one procedure or medication was found for it.
                        if (proceduresPerformed.Count > 0 || proceduresOrdered.Count > 0 || medications.Count > 0)
                        {
                            sb.Append("<bold>" + dx.Name + "</bold>");
                            
                            if (dx.Notes != null && dx.Notes.Length > 0)
                                sb.Append(" " + dx.Notes);
                            
                            sb.Append(newlineInXml);

                            if (proceduresPerformed.Count > 0)
                            {
                                sb.Append("<tab/><underline>Services Performed:</underline><newline/>");
                                sb.Append(NewLineSeparatedList(proceduresPerformed));
                                // The lists live outside the loop, so clearing them here keeps
                                // this diagnosis's items from appearing under the next one.
                                proceduresPerformed.Clear();
                            }

                            if (proceduresOrdered.Count > 0)
                            {
                                sb.Append("<tab/><underline>Services Ordered:</underline><newline/>");
                                sb.Append(NewLineSeparatedList(proceduresOrdered));
                                proceduresOrdered.Clear();
                            }

                            if (medications.Count > 0)
                            {
                                sb.Append("<tab/><underline>Medications:</underline><newline/>");
                                sb.Append(NewLineSeparatedList(medications));
                                medications.Clear();
                            }
                        }
                    }
                }
                // The paragraph element is skipped entirely when no diagnosis had linked
                // procedures or medications.
                if (sb.Length > 0)
                    FormatElement(FieldNames.DXAssociationParagraph.ToString(), sb.ToString());

                if (dxList.Count > 0)
                {
                    // Resetting the length reuses the builder now that the association paragraph
                    // has been written.
                    sb.Length = 0;
                    sb.Append(CommaSeparatedList(dxList, " and "));
                    sb.Append(".  ");

                    // The running text and the line-by-line list go together inside one element
                    // whose name starts with Prefix.
                    writer.WriteStartElement(Prefix + FieldNames.DX.ToString());
                    FormatElement(FieldNames.FormattedText.ToString(), sb.ToString(), false, false);
                    FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(dxList), false, false);
                    writer.WriteEndElement();
                }

                if (dxListBoth.Count > 0 || dxListICD9.Count > 0 || dxListICD10.Count > 0)
                {
                    writer.WriteStartElement(Prefix + FieldNames.DXWithCodes.ToString());

                    if (dxListICD9.Count > 0)
                    {
                        // Each element name joins the enum name and a suffix, so DXWithCodes with
                        // 'ICD-9Text' gives 'DXWithCodesICD-9Text'. A per-standard pair appears
                        // only when that standard has codes, while the Both pair is always
                        // written.
                        FormatElement(string.Format("{0}ICD-9Text", FieldNames.DXWithCodes),
                            CommaSeparatedList(dxListICD9, " and ") + ".  ", false, false);
                        FormatElement(string.Format("{0}ICD-9List", FieldNames.DXWithCodes),
                            NewLineSeparatedList(dxListICD9), false, false);
                    }

                    if (dxListICD10.Count > 0)
                    {
                        FormatElement(string.Format("{0}ICD-10Text", FieldNames.DXWithCodes),
                            CommaSeparatedList(dxListICD10, " and ") + ".  ", false, false);
                        FormatElement(string.Format("{0}ICD-10List", FieldNames.DXWithCodes),
                            NewLineSeparatedList(dxListICD10), false, false);
                    }

                    FormatElement(string.Format("{0}BothText", FieldNames.DXWithCodes), 
                        CommaSeparatedList(dxListBoth, " and ") + ".  ", false, false);
                    FormatElement(string.Format("{0}BothList", FieldNames.DXWithCodes), 
                        NewLineSeparatedList(dxListBoth), false, false);
                    writer.WriteEndElement();
                }

                if (dxListCodesOnly1.Count > 0 || dxListCodesOnly2.Count > 0 || dxListCodesOnly3.Count > 0)
                {
                    writer.WriteStartElement(Prefix + FieldNames.DXCodesOnly.ToString());
                    if (dxListCodesOnly2.Count > 0)
                    {
                        FormatElement(string.Format("{0}ICD-9Text", FieldNames.DXCodesOnly),
                            CommaSeparatedList(dxListCodesOnly2, " and ") + ".  ", false, false);
                        FormatElement(string.Format("{0}ICD-9List", FieldNames.DXCodesOnly),
                            NewLineSeparatedList(dxListCodesOnly2), false, false);
                    }

                    if (dxListCodesOnly3.Count > 0)
                    {
                        FormatElement(string.Format("{0}ICD-10Text", FieldNames.DXCodesOnly), 
                            CommaSeparatedList(dxListCodesOnly3, " and ") + ".  ", false, false);
                        FormatElement(string.Format("{0}ICD-10List", FieldNames.DXCodesOnly), 
                            NewLineSeparatedList(dxListCodesOnly3), false, false);
                    }

                    FormatElement(string.Format("{0}BothText", FieldNames.DXCodesOnly), 
                        CommaSeparatedList(dxListCodesOnly1, " and ") + ".  ", false, false);
                    FormatElement(string.Format("{0}BothList", FieldNames.DXCodesOnly), 
                        NewLineSeparatedList(dxListCodesOnly1), false, false);
                    writer.WriteEndElement();

                    // Numbered fields DXCode1 to DXCode12 take the first twelve combined codes
                    // with their padding trimmed. With 14 codes the last two get no field; with 3
                    // codes only DXCode1 to DXCode3 are written.
                    for (var i = 1; i <= dxListCodesOnly1.Count && i <= 12; i++)
                    {
                        FormatElement("DXCode" + i, ((string)dxListCodesOnly1[i - 1])?.Trim() ?? string.Empty);
                    }
                }

                if (dxListValidationCode.Count > 0)
                {
                    // DXCodeValidation1 to DXCodeValidation12 follow the same twelve-item limit
                    // and trimming, using the payer-dependent validation codes.
                    for (var i = 1; i <= dxListValidationCode.Count && i <= 12; i++)
                    {
                        FormatElement("DXCodeValidation" + i, ((string)dxListValidationCode[i - 1])?.Trim() ?? string.Empty);
                    }
                }

                // The addendum element pairs the gathered addenda text with the addendum history
                // of the visit's diagnosis records.
                if (addenda.Length > 0)
                    FormatElement(FieldNames.DxAddendumNotes.ToString(),
                        FormatAddendumNotes(addenda.ToString()) + FormatAddendumHistory(visit.VisitDiagnosisVisit.RelatedEntityObjects));
                    
                if (needsDSM)
                {
                    if (axisIList.Count > 0 || axisIIList.Count > 0 || axisIIIList.Count > 0)
                    {
                        var axisIVList = new ArrayList();
                        var gafScore = "";
                        var ovl = visit.ObservationOrderVisit.Find("ResultStatusID", null);
                        if (ovl.Count > 0)
                        {
                            foreach (ObservationOrder ov in ovl)
                            {
                                // Only the first GAF observation order is used. Its first value
                                // with a non-null metric sets the score, and the outer break ends
                                // the search even when that order had no such value.
                                if (ov.ObservationUid == SystemGuid.GAFObservation)
                                {
                                    var pol = ov.ObservationValueObservationOrder;
                                    foreach (ObservationValue po in pol)
                                    {
                                        if (po.MetricValue1Null != null)
                                        {
                                            // The '###' format drops leading zeros and rounds to a
                                            // whole number, so 65 gives 'GAF score--65'. A value
                                            // of 0 formats as an empty number, leaving only the
                                            // prefix.
                                            gafScore = "GAF score--" + po.MetricValue1.ToString("###");
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        // Axis IV entries come from patient history in the DSM-IV history group.
                        // Each entry uses only its first detail's question and answer, plus the
                        // history notes when present.
                        if (patientHistoryList != null && patientHistoryList.Count > 0)
                        {
                            foreach (PatientHistory ph in patientHistoryList)
                            {
                                if (ph.HistoryGroupUid == SystemGuid.HistoryGroupDSMIV && ph.PatientHistoryDetailPatientHistory.Count >= 1)
                                {
                                    // The builder is reset for each Axis IV entry.
                                    sb.Length = 0;
                                    var phd = ph.PatientHistoryDetailPatientHistory[0];

                                    sb.Append(phd.QuestionName + " ");
                                    sb.Append(phd.AnswerName);
                                    if (ph.Notes != null && ph.Notes.Length > 0)
                                        sb.Append(" " + ph.Notes);
                                    axisIVList.Add(sb.ToString());
                                }
                            }
                        }
                        // The sentence form names every axis even when it is empty, so an empty
                        // Axis II reads 'Axis II:  .  ' before the next axis.
                        sb.Length = 0;
                        sb.Append("Axis I:  ");
                        sb.Append(CommaSeparatedList(axisIList, " and "));
                        sb.Append(".  Axis II:  ");
                        sb.Append(CommaSeparatedList(axisIIList, " and "));
                        sb.Append(".  Axis III:  ");
                        sb.Append(CommaSeparatedList(axisIIIList, " and "));
                        // In the text without codes, Axis IV lists the same items as the formatted
                        // list below it.
                        sb.Append(".  Axis IV:  ");
                        sb.Append(CommaSeparatedList(axisIVList, " and "));
                        sb.Append(".  Axis V:  ");
                        sb.Append(gafScore);
                        sb.Append(".  ");
                        // The list form puts an underlined heading before each axis and prefixes
                        // every item with tableSeparator. Axis V always gets one row, which is
                        // just the separator when no score was found.
                        ArrayList axisItemList = new ArrayList();
                        axisItemList.Add("<underline>Axis I</underline>");
                        foreach (string str in axisIList)
                        {
                            axisItemList.Add(tableSeparator + str);
                        }

                        axisItemList.Add("<underline>Axis II</underline>");
                        foreach (string str in axisIIList)
                        {
                            axisItemList.Add(tableSeparator + str);
                        }

                        axisItemList.Add("<underline>Axis III</underline>");
                        foreach (string str in axisIIIList)
                        {
                            axisItemList.Add(tableSeparator + str);
                        }

                        axisItemList.Add("<underline>Axis IV</underline>");
                        foreach (string str in axisIVList)
                        {
                            axisItemList.Add(tableSeparator + str);
                        }

                        axisItemList.Add("<underline>Axis V</underline>");
                        axisItemList.Add(tableSeparator + gafScore);
                        // The variant without codes is written first; the builder and the item
                        // list are then reset for the variant with codes.
                        writer.WriteStartElement(Prefix + FieldNames.DSMIVDX.ToString());
                        FormatElement(FieldNames.FormattedText.ToString(), sb.ToString(), false, false);
                        FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(axisItemList), false, false);
                        writer.WriteEndElement();

                        // The same layout is built again from the coded axis texts. Axis IV and V
                        // are shared between the two variants because they carry no diagnosis
                        // codes.
                        sb.Length = 0;
                        sb.Append("Axis I:  ");
                        sb.Append(CommaSeparatedList(axisIListWithCodes, " and "));
                        sb.Append(".  Axis II:  ");
                        sb.Append(CommaSeparatedList(axisIIListWithCodes, " and "));
                        sb.Append(".  Axis III:  ");
                        sb.Append(CommaSeparatedList(axisIIIListWithCodes, " and "));
                        sb.Append(".  Axis IV:  ");
                        sb.Append(CommaSeparatedList(axisIVList, " and "));
                        sb.Append(".  Axis V:  ");
                        sb.Append(gafScore);
                        sb.Append(".  ");
                        axisItemList.Clear();
                        axisItemList.Add("<underline>Axis I</underline>");
                        foreach (string str in axisIListWithCodes)
                        {
                            axisItemList.Add(tableSeparator + str);
                        }

                        axisItemList.Add("<underline>Axis II</underline>");
                        foreach (string str in axisIIListWithCodes)
                        {
                            axisItemList.Add(tableSeparator + str);
                        }

                        axisItemList.Add("<underline>Axis III</underline>");
                        foreach (string str in axisIIIListWithCodes)
                        {
                            axisItemList.Add(tableSeparator + str);
                        }

                        axisItemList.Add("<underline>Axis IV</underline>");
                        foreach (string str in axisIVList)
                        {
                            axisItemList.Add(tableSeparator + str);
                        }

                        axisItemList.Add("<underline>Axis V</underline>");
                        axisItemList.Add(tableSeparator + gafScore);
                        writer.WriteStartElement(Prefix + FieldNames.DSMIVDXWithCodes.ToString());
                        FormatElement(FieldNames.FormattedText.ToString(), sb.ToString(), false, false);
                        FormatElement(FieldNames.FormattedList.ToString(), NewLineSeparatedList(axisItemList), false, false);
                        writer.WriteEndElement();
                    }
                }
            }
        }

        /// <summary>
        /// Derives the display name and code strings for one diagnosis. The ICD-9 and ICD-10
        /// outputs are trimmed or empty, while validationCode and diagnosisCode keep a space on
        /// each side.
        /// </summary>
        private void MagicallyCreateDiagnosisStrings(VisitDiagnosis visitDiagnosis, out string diagnosisName, out string diagnosisCode, out string icd9DiagnosisCode, out string icd10DiagnosisCode, out string validationCode)
        {
            icd9DiagnosisCode = string.IsNullOrEmpty(visitDiagnosis.Code9) ? "" : visitDiagnosis.Code9.Trim();
            icd10DiagnosisCode = string.IsNullOrEmpty(visitDiagnosis.Code10) ? "" : visitDiagnosis.Code10.Trim();

            // The validation code uses Code10 only when ICD10Payer is set and Code10 is non-empty.
            // Otherwise it uses Code9, and an empty Code9 gives a string of just two spaces.
            if (ICD10Payer && !string.IsNullOrEmpty(visitDiagnosis.Code10))
                validationCode = " " + visitDiagnosis.Code10 + " "; 
            else
                validationCode = " " + visitDiagnosis.Code9 + " ";

            // With Code10 present the combined code is Code10, a hyphen, then Code9, so 'F32.9'
            // and '296.20' give ' F32.9-296.20 '. With no Code9 it ends in the hyphen: ' F32.9- '.
            if (string.IsNullOrEmpty(visitDiagnosis.Code10))
                diagnosisCode = " " + visitDiagnosis.Code9 + " ";
            else
                diagnosisCode = " " + visitDiagnosis.Code10 + "-" + visitDiagnosis.Code9 + " ";
            
            // A blank code leaves CodeDescription as the name. Otherwise Name is used unless the
            // _fieldName column is DB-null or Name already contains the whole trimmed combined
            // code; a Name holding only 'F32.9' does not match 'F32.9-296.20', so it is kept.
            if (diagnosisCode.Trim().Length > 0)
            {
                if (visitDiagnosis.IsDBNullValue(_fieldName))
                    diagnosisName = visitDiagnosis.CodeDescription;
                else if (visitDiagnosis.Name.Contains(diagnosisCode.Trim()))
                    diagnosisName = visitDiagnosis.CodeDescription;
                else
                    diagnosisName = visitDiagnosis.Name;
            }
            else
                diagnosisName = visitDiagnosis.CodeDescription;
        }

        /// <summary>
        /// Sorts one diagnosis into the axis buckets by an exact, case-sensitive match on DSMAxis,
        /// so a value such as 'Axis IV' or 'axis i' adds nothing, and nothing is added when
        /// needsDSM is false. dx goes to the plain list and dxWithCodes to the matching list with
        /// codes, which keeps the two lists in step.
        /// </summary>
        private void FormatAxisLists(bool needsDSM, VisitDiagnosis visitDiagnosis, string dx, string dxWithCodes,
          ArrayList axisIList, ArrayList axisIListandCodes, ArrayList axisIIList, ArrayList axisIIListandCodes,
          ArrayList axisIIIList, ArrayList axisIIIListandCodes)
        {
            if (needsDSM && visitDiagnosis.DSMAxis != null)
            {
                if (visitDiagnosis.DSMAxis == "Axis I")
                {
                    axisIList.Add(dx);
                    axisIListandCodes.Add(dxWithCodes);
                }
                if (visitDiagnosis.DSMAxis == "Axis II")
                {
                    axisIIList.Add(dx);
                    axisIIListandCodes.Add(dxWithCodes);
                }
                if (visitDiagnosis.DSMAxis == "Axis III")
                {
                    axisIIIList.Add(dx);
                    axisIIIListandCodes.Add(dxWithCodes);
                }
            }
        }
        #endregion
    }
}

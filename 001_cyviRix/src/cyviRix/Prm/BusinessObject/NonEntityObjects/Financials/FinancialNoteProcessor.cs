/*
 * Builds an unsaved superbill in the given object context from a financial note. Header fields are
 * copied first, then diagnoses are resolved against the diagnosis list, then procedures are added
 * whose diagnosis pointers refer back to the diagnoses that were actually kept. The codes list
 * links the two loops: its order sets each diagnosis's display order and each pointer's number.
 * Missing diagnoses are skipped and logged rather than failing the run, and nothing is saved here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using cyviRix.Framework.Reporting;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.Financials
{
    /// <summary>
    /// Turns a financial note into a superbill in the context (not saved): its people, places and dates, its diagnoses
    /// (found in the diagnosis list by code) and its procedures with their diagnosis pointers, units and modifiers.
    /// </summary>
    public class FinancialNoteProcessor
    {
        public Superbill Execute(ObjectContext objectContext, IFinancialNote financialNote, ARBatch arBatch, WorkflowLog workflowLog = null)
        {
            Superbill superbill = Superbill.NewPatientSuperbill(financialNote.PatientUid, objectContext, Guid.Empty, financialNote.AccountUid);
            // The chained assignment keeps the batch and the default batch equal. A null batch
            // sets both to Guid.Empty.
            superbill.ARBatchUid = superbill.DefaultBatchUid = arBatch == null ? Guid.Empty : arBatch.ARBatchUid;
            superbill.AppointmentUid = financialNote.AppointmentUid;
            superbill.PatientCaseUid = financialNote.PatientCaseUid;
            superbill.FinancialCenterUid = superbill.DefaultFinancialCenterUid = financialNote.FinancialCenterUid;
            superbill.ServiceSiteUid = superbill.DefaultServiceSiteUid = financialNote.ServiceSiteUid;
            superbill.ClaimingProviderUid = superbill.DefaultClaimingProviderUid = financialNote.ClaimingProviderUid;
            superbill.RenderingProviderUid = superbill.DefaultRenderingProviderUid = financialNote.RenderingProviderUid;
            // A null Emergency on the note counts as false.
            superbill.Emergency = financialNote.Emergency ?? false;
            superbill.Notes = financialNote.Notes;
            // Start and end both get the charge date. With no charge date the superbill keeps the
            // dates NewPatientSuperbill gave it, and procedures without their own date then
            // inherit that start date.
            if (!NeoDate.IsNullOrEmpty(financialNote.ChargeDate))
            {
                superbill.ServiceDateStart = financialNote.ChargeDate;
                superbill.ServiceDateEnd = financialNote.ChargeDate;
            }
            // An empty target status leaves the superbill's initial status in place.
            if (financialNote.TargetSuperbillStatusUid != Guid.Empty)
            {
                superbill.SuperbillStatusUid = financialNote.TargetSuperbillStatusUid;
            }

            // Holds the codes of the diagnoses actually added, in order. Procedures point into it
            // by index, so a code that was skipped can never receive a pointer.
            List<string> codes = new List<string>();
            foreach (IFinancialNoteDiagnosis noteDiagnosis in financialNote.DiagnosisList.Values)
            {
                ListDiagnosis diagnosis = FindDiagnosis(objectContext, noteDiagnosis.Code);
                if (diagnosis == null)
                {
                    // This is logged only when a log was passed. Procedures that cite this code
                    // lose that pointer, because the code never enters codes.
                    workflowLog?.Add(string.Format("Diagnosis {0} not found; left off superbill {1}.", noteDiagnosis.Code, superbill.ExternalID), true);
                    continue;
                }
                SuperbillDiagnosis superbillDiagnosis = new SuperbillDiagnosisFactory(objectContext).CreateObject();
                superbillDiagnosis.SuperbillUid = superbill.SuperbillUid;
                superbillDiagnosis.DiagnosisUid = diagnosis.ListDiagnosisUid;
                superbillDiagnosis.FullDescription = diagnosis.FullDescription;
                codes.Add(noteDiagnosis.Code);
                // Display order is 1-based, counted over kept diagnoses only: the first kept
                // diagnosis gets 1, which matches the pointer numbers set below.
                superbillDiagnosis.DisplayOrder = codes.Count;
            }

            int displayOrder = 0;
            foreach (IFinancialNoteProcedure noteProcedure in financialNote.ProcedureList.Values)
            {
                SuperbillProcedure procedure = new SuperbillProcedureFactory(objectContext).CreateObject();
                procedure.SuperbillUid = superbill.SuperbillUid;
                procedure.ProcedureUid = noteProcedure.ProcedureUid;
                // Units are stored as the text form of the note's value.
                procedure.Units = noteProcedure.Units.ToString();
                procedure.DisplayOrder = ++displayOrder;
                // Both procedure dates take the procedure's own charge date, or fall back to the
                // superbill's start date when it has none.
                procedure.ProcedureServiceDateStart = procedure.ProcedureServiceDateEnd =
                    NeoDate.IsNullOrEmpty(noteProcedure.ChargeDate) ? superbill.ServiceDateStart : noteProcedure.ChargeDate;
                int pointer = 0;
                // Each cited code is mapped to its position in codes. Unknown codes give -1 and
                // are dropped, and repeats collapse to one. Example: with codes [A,B,C], a
                // procedure citing C, X, A, C yields indexes 2 and 0, so DiagnosisPointer1 = 3 and
                // DiagnosisPointer2 = 1.
                foreach (int index in noteProcedure.DiagnosisList.Values.Select(d => codes.IndexOf(d.Code)).Where(i => i >= 0).Distinct())
                {
                    // Only 24 pointers are filled; any further cited diagnoses are ignored.
                    if (++pointer > 24)
                    {
                        break;
                    }
                    // The property is looked up by name, so SuperbillProcedure must expose
                    // DiagnosisPointer1 through DiagnosisPointer24 accepting an int. The stored
                    // value is the diagnosis's 1-based display order.
                    typeof(SuperbillProcedure).GetProperty("DiagnosisPointer" + pointer).SetValue(procedure, index + 1);
                }
                // A null modifier list is treated as empty.
                foreach (IFinancialNoteProcedureModifier noteModifier in noteProcedure.ProcedureModifierList?.Values ?? Enumerable.Empty<IFinancialNoteProcedureModifier>())
                {
                    SuperbillProcedureModifier modifier = new SuperbillProcedureModifierFactory(objectContext).CreateObject();
                    modifier.SuperbillProcedureUid = procedure.SuperbillProcedureUid;
                    modifier.ProcedureModifierUid = noteModifier.ProcedureModifierUid;
                }
            }
            // displayOrder now equals the number of procedures added, while codes.Count counts
            // only the diagnoses that were found.
            workflowLog?.Add(string.Format("Created superbill {0} with {1} diagnoses and {2} procedures.", superbill.ExternalID, codes.Count, displayOrder), true);
            return superbill;
        }

        /// <summary>
        /// Looks the code up by Code first, then by Code10. Returns the first match, or null when
        /// neither column matches.
        /// </summary>
        private static ListDiagnosis FindDiagnosis(ObjectContext objectContext, string code)
        {
            ListDiagnosisFactory factory = new ListDiagnosisFactory(objectContext);
            return factory.FindFirst("Code = {0}", code) ?? factory.FindFirst("Code10 = {0}", code);
        }
    }
}

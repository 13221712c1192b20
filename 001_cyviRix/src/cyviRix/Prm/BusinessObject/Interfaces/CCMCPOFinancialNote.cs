/*
 * In-memory financial notes for care management billing, built without a database row.
 * CCMCPOFinancialNote carries the header Uids, dates and flags. Its diagnosis, procedure and prior
 * authorization lists are SortedDictionary instances keyed by position, so they enumerate in key
 * order. CCMCPOFinancialNoteProcedure reads the note's charge date and diagnoses when it is
 * constructed, so the note's ChargeDate and DiagnosisList must be filled before any procedure is
 * created for it.
 */
using System;
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>The financial note care management review builds for one patient and bill month (CCM, CPO, BHI, APCM, GUIDE).</summary>
    public class CCMCPOFinancialNote : IFinancialNote
    {
        /// <summary>
        /// Every note starts with a fresh Uid and with empty lists that are never null, so callers
        /// can add entries straight away; Context can only be set here.
        /// </summary>
        public CCMCPOFinancialNote(ObjectContext objectContext)
        {
            Context = objectContext;
            FinancialNoteUid = Guid.NewGuid();
            DiagnosisList = new SortedDictionary<int, IFinancialNoteDiagnosis>();
            ProcedureList = new SortedDictionary<int, IFinancialNoteProcedure>();
            PriorAuthorizationCodeList = new SortedDictionary<int, string>();
        }

        public ObjectContext Context { get; private set; }
        public string CareManagementType { get; set; }
        public Guid FinancialNoteUid { get; set; }
        public NeoDate ChargeDate { get; set; }
        public Guid PatientUid { get; set; }
        public Guid AccountUid { get; set; }
        public Guid AppointmentUid { get; set; }
        public Guid PatientCaseUid { get; set; }
        public Guid FinancialCenterUid { get; set; }
        public Guid ServiceSiteUid { get; set; }
        public Guid ClaimingProviderUid { get; set; }
        public Guid RenderingProviderUid { get; set; }
        public Guid ReferredByProviderUid { get; set; }
        public Guid ReferralSourceUid { get; set; }
        /// <summary>
        /// Nullable, so "not set" stays distinct from false; ABN works the same way.
        /// </summary>
        public bool? Emergency { get; set; }
        public bool? ABN { get; set; }
        public SortedDictionary<int, IFinancialNoteDiagnosis> DiagnosisList { get; set; }
        public SortedDictionary<int, IFinancialNoteProcedure> ProcedureList { get; set; }
        public string Notes { get; set; }
        public Guid SupervisingProviderUid { get; set; }
        public NeoDate ReferringDate { get; set; }
        public SortedDictionary<int, string> PriorAuthorizationCodeList { get; set; }
        public NeoDate HospitalizationStartDate { get; set; }
        public NeoDate HospitalizationEndDate { get; set; }
        public NeoDate OnsetDate { get; set; }
        public NeoDate RelatedCauseDate { get; set; }
        public Guid RelatedCauseUid { get; set; }
        public string RelatedCauseState { get; set; }
        public Guid TargetSuperbillStatusUid { get; set; }
    }

    /// <summary>A procedure of a care management financial note, pointing at the note's first diagnoses.</summary>
    public class CCMCPOFinancialNoteProcedure : IFinancialNoteProcedure
    {
        /// <summary>The procedure on the note's date, pointing at the first diagnosisCount diagnoses of the note.</summary>
        public CCMCPOFinancialNoteProcedure(IFinancialNote financialNote, ListProcedure procedure, int diagnosisCount, decimal fee, int units)
        {
            // The charge date is copied when the procedure is built, so reassigning the note's
            // ChargeDate later does not change existing procedures.
            FinancialNoteProcedureUid = Guid.NewGuid();
            ChargeDate = financialNote.ChargeDate;
            ProcedureUid = procedure.ProcedureUid;
            // FullDescription takes the procedure's Code, not a longer description text.
            FullDescription = procedure.Code;
            Fee = fee;
            Units = units;
            DiagnosisList = new SortedDictionary<int, IFinancialNoteDiagnosis>();
            // Takes the first diagnosisCount entries in the note's key order and renumbers them
            // from 0. Example: note keys 1, 3 and 7 with diagnosisCount 2 give keys 0 and 1,
            // holding the diagnoses from 1 and 3. A diagnosisCount of 0 or less gives an empty
            // list, and a count above the note's size takes every entry.
            foreach (KeyValuePair<int, IFinancialNoteDiagnosis> diagnosis in financialNote.DiagnosisList)
            {
                if (DiagnosisList.Count >= diagnosisCount)
                {
                    break;
                }
                // The entries are the same object references as in the note, not copies.
                DiagnosisList.Add(DiagnosisList.Count, diagnosis.Value);
            }
            // Modifiers start empty; this constructor never adds any.
            ProcedureModifierList = new SortedDictionary<int, IFinancialNoteProcedureModifier>();
        }

        public Guid FinancialNoteProcedureUid { get; set; }
        public NeoDate ChargeDate { get; set; }
        public int Units { get; set; }
        public decimal Fee { get; set; }
        public Guid ProcedureUid { get; set; }
        public string FullDescription { get; set; }
        public SortedDictionary<int, IFinancialNoteDiagnosis> DiagnosisList { get; set; }
        public SortedDictionary<int, IFinancialNoteProcedureModifier> ProcedureModifierList { get; set; }
    }
}

/*
 * Declares the read-only shape of a financial note and its children. The note points to its
 * visit's patient, account, appointment, case, site and providers by Guid. It holds diagnoses,
 * procedures and prior-authorization codes in int-keyed SortedDictionary collections, so they
 * always enumerate in ascending key order. Each procedure has its own keyed diagnosis list and
 * modifier list. The diagnoses reuse IFinancialNoteDiagnosis, which extends IDiagnosis with its
 * own row Guid. Emergency and ABN are nullable bools, so they have an unset state beside true and
 * false.
 */
using System;
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject.Interfaces
{
    /// <summary>What a superbill is made from: the visit's people, places, dates, diagnoses and procedures.</summary>
    public interface IFinancialNote
    {
        Guid FinancialNoteUid { get; }
        NeoDate ChargeDate { get; }
        Guid PatientUid { get; }
        Guid AccountUid { get; }
        Guid AppointmentUid { get; }
        Guid PatientCaseUid { get; }
        Guid FinancialCenterUid { get; }
        Guid ServiceSiteUid { get; }
        Guid ClaimingProviderUid { get; }
        Guid RenderingProviderUid { get; }
        Guid ReferredByProviderUid { get; }
        Guid ReferralSourceUid { get; }
        bool? Emergency { get; }
        bool? ABN { get; }
        SortedDictionary<int, IFinancialNoteDiagnosis> DiagnosisList { get; }
        SortedDictionary<int, IFinancialNoteProcedure> ProcedureList { get; }
        string Notes { get; }
        Guid SupervisingProviderUid { get; }
        NeoDate ReferringDate { get; }
        SortedDictionary<int, string> PriorAuthorizationCodeList { get; }
        NeoDate HospitalizationStartDate { get; }
        NeoDate HospitalizationEndDate { get; }
        NeoDate OnsetDate { get; }
        NeoDate RelatedCauseDate { get; }
        Guid RelatedCauseUid { get; }
        string RelatedCauseState { get; }
        Guid TargetSuperbillStatusUid { get; }
    }

    /// <summary>A diagnosis of a financial note.</summary>
    public interface IFinancialNoteDiagnosis : IDiagnosis
    {
        Guid FinancialNoteDiagnosisUid { get; }
    }

    /// <summary>A procedure of a financial note with its diagnosis pointers and modifiers.</summary>
    public interface IFinancialNoteProcedure
    {
        Guid FinancialNoteProcedureUid { get; }
        NeoDate ChargeDate { get; }
        int Units { get; }
        Guid ProcedureUid { get; }
        string FullDescription { get; }
        /// <summary>
        /// This is the procedure's own keyed set of diagnoses, separate from the note's
        /// DiagnosisList. Both use the same IFinancialNoteDiagnosis type.
        /// </summary>
        SortedDictionary<int, IFinancialNoteDiagnosis> DiagnosisList { get; }
        SortedDictionary<int, IFinancialNoteProcedureModifier> ProcedureModifierList { get; }
    }

    /// <summary>A modifier of a financial note procedure.</summary>
    public interface IFinancialNoteProcedureModifier
    {
        Guid FinancialNoteProcedureModifierUid { get; }
        Guid ProcedureModifierUid { get; }
    }
}

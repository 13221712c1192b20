/*
 * Describes a reimbursement rule trigger through patient age range, gender, days-since-last-test,
 * message and flag columns, plus diagnosis code criteria held as a stored string. SearchDefinition
 * builds a new DiagnosisSearchDefinition from that string on every get, and on set it writes back
 * the value's Definition, or null for a null value. Includes forwards to that freshly built
 * definition each time it is called. The four Rel collections fetch related rule rows that refer
 * back through ReimbursementRuleTriggerUid.
 */
using System;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject.NonEntityObjects.CodeUtilities;

namespace cyviRix.Prm.BusinessObject
{
    public class ReimbursementRuleTrigger : EntityObject, IDiagnosisSearchDefinition
    {
        public int AgeRangeFrom { get { return GetValue<int>(); } set { SetValue(value); } }
        public int AgeRangeTo { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DaysSinceLastTest { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid GenderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Message { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool PositiveTest { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool ProcedureRequiresDiagnosis { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid ReimbursementRuleTriggerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>The diagnosis code criteria of the trigger.</summary>
        public DiagnosisSearchDefinition SearchDefinition { get { return new DiagnosisSearchDefinition(GetValue<string>()); } set { SetValue(value == null ? null : value.Definition); } }

        /// <summary>Whether <paramref name="code"/> falls in the trigger's criteria.</summary>
        public bool Includes(string code) { return SearchDefinition.Includes(code); }
        /// <summary>
        /// Explicit numbers keep each outcome's integer value fixed; FirednMapped, the zero member,
        /// is what default(FireTest) gives.
        /// </summary>
        public enum FireTest { FirednMapped = 0, FirednNotMapped = 1, NotFirednMapped = 2, NotFirednNotMapped = 3, FiredSetReimbursementFlag = 4, FireAndLinkDiagnosis = 5, NotFiredNoDiagnosis = 6, FireAndSetPassFlag = 7, NotFired = 8 }
        /// <summary>
        /// Each of these four collections comes from GetRelatedObjects with
        /// ReimbursementRuleTriggerUid as the linking column, so it holds the rows that refer to
        /// this trigger by that key.
        /// </summary>
        public IEntityObjectList<RelReimbursementRuleDiagnosis> RelReimbursementRuleDiagnosisReimbursementRuleTrigger { get { return GetRelatedObjects<RelReimbursementRuleDiagnosis>("ReimbursementRuleTriggerUid"); } }
        public IEntityObjectList<RelReimbursementRuleEnforced> RelReimbursementRuleEnforcedReimbursementRuleTrigger { get { return GetRelatedObjects<RelReimbursementRuleEnforced>("ReimbursementRuleTriggerUid"); } }
        public IEntityObjectList<RelReimbursementRuleLetterModel> RelReimbursementRuleLetterModelReimbursementRuleTrigger { get { return GetRelatedObjects<RelReimbursementRuleLetterModel>("ReimbursementRuleTriggerUid"); } }
        public IEntityObjectList<RelReimbursementRuleProcedure> RelReimbursementRuleProcedureReimbursementRuleTrigger { get { return GetRelatedObjects<RelReimbursementRuleProcedure>("ReimbursementRuleTriggerUid"); } }
    }
}

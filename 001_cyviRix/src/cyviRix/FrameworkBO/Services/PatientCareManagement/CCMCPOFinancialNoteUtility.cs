using System;
using System.Linq;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.FrameworkBO.Services.PatientCareManagement
{
    /// <summary>Dates and modifiers of care management financial notes.</summary>
    public static class CCMCPOFinancialNoteUtility
    {
        /// <summary>The service date billed for a month of care management: the financial note's charge date.</summary>
        public static NeoDate CalculateServiceDate(DateTime billMonth)
        {
            return PatientCareManagementService.GetFinancialNoteChargeDate(billMonth);
        }

        /// <summary>Gives each procedure of the note that has no modifiers the default modifiers of its procedure code.</summary>
        public static void ApplyProcedureModifierRules(ObjectContext objectContext, IFinancialNote financialNote)
        {
            ListProcedureFactory factory = new ListProcedureFactory(objectContext);
            foreach (IFinancialNoteProcedure procedure in financialNote.ProcedureList.Values.Where(p => p.ProcedureModifierList.Count == 0))
            {
                ListProcedure listProcedure = factory.FindObject(procedure.ProcedureUid);
                if (listProcedure == null)
                {
                    continue;
                }
                foreach (Guid modifierUid in new[] { listProcedure.ProcedureModifier1Uid, listProcedure.ProcedureModifier2Uid, listProcedure.ProcedureModifier3Uid, listProcedure.ProcedureModifier4Uid }.Where(uid => uid != Guid.Empty))
                {
                    procedure.ProcedureModifierList.Add(procedure.ProcedureModifierList.Count, new CCMCPOFinancialNoteProcedureModifier { ProcedureModifierUid = modifierUid });
                }
            }
        }
    }

    /// <summary>A modifier of a care management financial note procedure.</summary>
    public class CCMCPOFinancialNoteProcedureModifier : IFinancialNoteProcedureModifier
    {
        public Guid FinancialNoteProcedureModifierUid { get; set; } = Guid.NewGuid();
        public Guid ProcedureModifierUid { get; set; }
    }
}

/*
 * Ties an HM rule to a procedure. Procedure and ProcedureUid both use the ProcedureUid name, so
 * they describe one link.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelHMRuleProcedure : EntityObject
    {
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}

/*
 * An entity linking to a procedure, exposed as the ProcedureUid column and as the ListProcedure
 * resolved through it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelReimbursementRuleProcedure : EntityObject
    {
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListProcedure Procedure { get { return GetRelatedObject<ListProcedure>("ProcedureUid"); } set { SetRelatedObject("ProcedureUid", value); } }
    }
}

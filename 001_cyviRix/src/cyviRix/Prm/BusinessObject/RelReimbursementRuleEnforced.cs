/*
 * Maps a row that records a reimbursement rule applied to a visit procedure: the trigger key, the
 * visit procedure key, a letter model key and a message text. All links are raw Guid columns with
 * no object views; the factory works within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelReimbursementRuleEnforced : EntityObject
    {
        public Guid LetterModelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Message { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ReimbursementRuleTriggerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelReimbursementRuleEnforcedFactory : ObjectFactory<RelReimbursementRuleEnforced>
    {
        public RelReimbursementRuleEnforcedFactory(ObjectContext context) : base(context) { }
    }
}

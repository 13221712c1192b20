/*
 * Describes a reimbursement rule row with an inactive flag, a link to a letter model and a list of
 * triggers, plus a factory that builds rules inside a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListReimbursementRule : EntityObject
    {
        public Guid ListReimbursementRuleUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// The letter model is looked up by the name "LetterModelUid", which is also the name of
        /// the Guid property below, so renaming either one breaks the link.
        /// </summary>
        public ListLetterModel LetterModel { get { return GetRelatedObject<ListLetterModel>("LetterModelUid"); } set { SetRelatedObject("LetterModelUid", value); } }
        public Guid LetterModelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Read-only list of ReimbursementRuleTrigger rows, gathered on their ReimbursementRuleUid
        /// value.
        /// </summary>
        public IEntityObjectList<ReimbursementRuleTrigger> ReimbursementRuleTriggerReimbursementRule { get { return GetRelatedObjects<ReimbursementRuleTrigger>("ReimbursementRuleUid"); } }
    }

    public class ListReimbursementRuleFactory : ObjectFactory<ListReimbursementRule>
    {
        public ListReimbursementRuleFactory(ObjectContext context) : base(context) { }
    }
}

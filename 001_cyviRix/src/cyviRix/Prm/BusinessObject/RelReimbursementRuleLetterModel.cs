/*
 * An entity linking to a letter model, exposed as the LetterModelUid column and as the
 * ListLetterModel resolved through it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelReimbursementRuleLetterModel : EntityObject
    {
        public Guid LetterModelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListLetterModel LetterModel { get { return GetRelatedObject<ListLetterModel>("LetterModelUid"); } set { SetRelatedObject("LetterModelUid", value); } }
    }
}

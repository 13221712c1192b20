/*
 * Maps a letter-model row and its attachment group, with a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListLetterModel : EntityObject
    {
        public Guid ListLetterModelUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolved from the AttachmentGroupUid column on each read; this class has no separate
        /// Guid property for that column.
        /// </summary>
        public AttachmentGroup AttachmentGroup { get { return GetRelatedObject<AttachmentGroup>("AttachmentGroupUid"); } set { SetRelatedObject("AttachmentGroupUid", value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListLetterModelFactory : ObjectFactory<ListLetterModel>
    {
        public ListLetterModelFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Each row holds only a RelAttachmentGroupUid key, and a factory creates and loads rows in an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CollectionLetterPrintQueue : EntityObject
    {
        public Guid RelAttachmentGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class CollectionLetterPrintQueueFactory : ObjectFactory<CollectionLetterPrintQueue>
    {
        public CollectionLetterPrintQueueFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Maps an attachment handler row with its Guid key and AutoOpen flag. Unlike most list types here,
 * it has no factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListAttachmentHandler : EntityObject
    {
        public Guid ListAttachmentHandlerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool AutoOpen { get { return GetValue<bool>(); } set { SetValue(value); } }
    }
}

/*
 * An entity holding only its key, MessageRequestImagingUid, with no other data or factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageRequestImaging : EntityObject
    {
        public Guid MessageRequestImagingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}

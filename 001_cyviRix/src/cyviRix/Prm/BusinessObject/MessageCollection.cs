/*
 * MessageCollection is the detail entity of a collection message. Its only data are Notes, which
 * GetContentAsHtml renders, and the MessageType guid from SystemGuid.CollectionMessageMessageType.
 * MessageCollectionFactory binds the generic factory to it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageCollection : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Notes); }

        public Guid MessageCollectionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.CollectionMessageMessageType;
    }

    public class MessageCollectionFactory : ObjectFactory<MessageCollection>
    {
        public MessageCollectionFactory(ObjectContext context) : base(context) { }
    }
}

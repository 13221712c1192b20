/*
 * MessageAuthorization links a message to a CaseAuthorization through CaseAuthorizationUid. Its
 * content is that authorization's name, primary code and notes, passed to MessageContentHtml.Of.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageAuthorization : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return CaseAuthorization == null ? string.Empty : MessageContentHtml.Of(CaseAuthorization.Name, CaseAuthorization.PrimaryAuthorizationCode, CaseAuthorization.Notes); }

        public Guid MessageAuthorizationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// With no CaseAuthorization linked, the content is an empty string. Otherwise this getter
        /// is read four times per render: once for the check and once for each field.
        /// </summary>
        public CaseAuthorization CaseAuthorization { get { return GetRelatedObject<CaseAuthorization>("CaseAuthorizationUid"); } set { SetRelatedObject("CaseAuthorizationUid", value); } }
        public Guid CaseAuthorizationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.AuthorizationMessageType;
    }

    public class MessageAuthorizationFactory : ObjectFactory<MessageAuthorization>
    {
        public MessageAuthorizationFactory(ObjectContext context) : base(context) { }
    }
}

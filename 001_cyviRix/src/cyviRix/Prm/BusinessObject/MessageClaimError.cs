/*
 * MessageClaimError holds the notes and superbill uid of a claim-error message, and AppendNote
 * adds to the notes one line at a time.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MessageClaimError : EntityObject, IMessageImpl
    {
        /// <summary>The part's text as HTML.</summary>
        public string GetContentAsHtml() { return MessageContentHtml.Of(Notes); }

        public Guid MessageClaimErrorUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>Adds a line to the claim error's notes.</summary>
        public void AppendNote(string note)
        {
            // A null or empty Notes takes the note as it is. Otherwise the note follows
            // Environment.NewLine, so "a" plus "b" becomes "a", a newline, then "b", with no
            // trailing separator.
            Notes = string.IsNullOrEmpty(Notes) ? note : Notes + Environment.NewLine + note;
        }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public static readonly Guid MessageType = SystemGuid.ClaimErrorMessageType;
    }

    public class MessageClaimErrorFactory : ObjectFactory<MessageClaimError>
    {
        public MessageClaimErrorFactory(ObjectContext context) : base(context) { }
    }
}

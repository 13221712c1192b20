/*
 * Entity pairing an email address with a block token, with no key property of its own in this
 * class; the factory binds it to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class EmailStatusBlock : EntityObject
    {
        public string BlockToken { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EmailAddress { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class EmailStatusBlockFactory : ObjectFactory<EmailStatusBlock>
    {
        public EmailStatusBlockFactory(ObjectContext context) : base(context) { }
    }
}

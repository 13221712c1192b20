/*
 * Stores one opt-out record: an email address paired with an access code under its own key.
 * OptOutFactory creates and finds these within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class OptOut : EntityObject
    {
        public Guid OptOutUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string AccessCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string EmailAddress { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class OptOutFactory : ObjectFactory<OptOut>
    {
        public OptOutFactory(ObjectContext context) : base(context) { }
    }
}

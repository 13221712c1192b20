/*
 * A named string value keyed by a Guid, each property stored through the entity base's value
 * store, and the factory that creates these entities in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class NameValuePair : EntityObject
    {
        public Guid NameValuePairUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Value { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class NameValuePairFactory : ObjectFactory<NameValuePair>
    {
        public NameValuePairFactory(ObjectContext context) : base(context) { }
    }
}

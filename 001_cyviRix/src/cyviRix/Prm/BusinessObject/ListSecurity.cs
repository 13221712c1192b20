/*
 * Holds a security entry as a string Id, a name and a Guid key. Id and SecurityUid are separate
 * values, and the factory builds entries in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListSecurity : EntityObject
    {
        public string Id { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid SecurityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListSecurityFactory : ObjectFactory<ListSecurity>
    {
        public ListSecurityFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Stores a response code with a Guid key, a description and an external identifier, read and
 * written by GetValue and SetValue calls that pass no field name, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListResponseCode : EntityObject
    {
        public string Description { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalId { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ListResponseCodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListResponseCodeFactory : ObjectFactory<ListResponseCode>
    {
        public ListResponseCodeFactory(ObjectContext context) : base(context) { }
    }
}

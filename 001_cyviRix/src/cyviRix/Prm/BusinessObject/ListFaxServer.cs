/*
 * Fax server list entity that exposes only its Guid key, together with an ObjectContext-bound
 * factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListFaxServer : EntityObject
    {
        public Guid ListFaxServerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListFaxServerFactory : ObjectFactory<ListFaxServer>
    {
        public ListFaxServerFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Holds a server name and port through the EntityObject base, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListInstantMessageServer : EntityObject
    {
        public Guid InstantMessageServerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// An int with no range check here, so values outside 0–65535 are accepted when set.
        /// </summary>
        public int Port { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Server { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListInstantMessageServerFactory : ObjectFactory<ListInstantMessageServer>
    {
        public ListInstantMessageServerFactory(ObjectContext context) : base(context) { }
    }
}

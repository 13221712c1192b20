/*
 * DPN node list entry, with the factory that creates it in an ObjectContext. The entry carries its
 * own Guid key, an ExternalID, a report-exclusion flag and two Guid references into the find
 * tables.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDpnNode : EntityObject
    {
        public Guid DpnNodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool ExcludeFromReport { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// FindTableUid and FindUid are plain Guid columns, not navigable related objects, so
        /// callers must load the referenced rows themselves.
        /// </summary>
        public Guid FindTableUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FindUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListDpnNodeFactory : ObjectFactory<ListDpnNode>
    {
        public ListDpnNodeFactory(ObjectContext context) : base(context) { }
    }
}

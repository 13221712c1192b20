/*
 * Maps a row that pairs a source superbill procedure key with a target superbill key. Both are raw
 * Guid columns with no object views. The factory creates and queries these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelSuperbillCombinedServices : EntityObject
    {
        public Guid SourceSuperbillProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TargetSuperbillUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelSuperbillCombinedServicesFactory : ObjectFactory<RelSuperbillCombinedServices>
    {
        public RelSuperbillCombinedServicesFactory(ObjectContext context) : base(context) { }
    }
}

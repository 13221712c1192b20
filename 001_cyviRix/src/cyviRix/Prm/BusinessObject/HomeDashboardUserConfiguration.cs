/*
 * Holds one dashboard tile placed for a user: its tile type and instance, the user, whether it is
 * the primary control, its data and its last change time, plus a factory.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class HomeDashboardUserConfiguration : EntityObject
    {
        public Guid HomeDashboardUserConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsPrimaryControl { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// TileData is an opaque string here, and any format it has is set by callers.
        /// </summary>
        public string TileData { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid TileInstanceUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid TileTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// UserDefined is a bool in this class, while FDB_DrugName keeps a field of the same name
        /// as a short.
        /// </summary>
        public bool UserDefined { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid UserPrmUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class HomeDashboardUserConfigurationFactory : ObjectFactory<HomeDashboardUserConfiguration>
    {
        public HomeDashboardUserConfigurationFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Maps one grant of default visit access for a provider, naming a user group and a user by Uid.
 * ProviderDefaultVisitAccessFactory reads these rows from an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ProviderDefaultVisitAccess : EntityObject
    {
        public Guid ProviderDefaultVisitAccessUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Both Uids are plain values, and nothing here requires either one to be set.
        /// </summary>
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ProviderDefaultVisitAccessFactory : ObjectFactory<ProviderDefaultVisitAccess>
    {
        public ProviderDefaultVisitAccessFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Links an audit event configuration to a user group and a user through three key columns, with no
 * related-object navigation, plus a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AuditEventMessageRoutingGroup : EntityObject
    {
        public Guid AuditEventConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class AuditEventMessageRoutingGroupFactory : ObjectFactory<AuditEventMessageRoutingGroup>
    {
        public AuditEventMessageRoutingGroupFactory(ObjectContext context) : base(context) { }
    }
}

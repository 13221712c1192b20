/*
 * Maps an audit event configuration row with its Guid key, its name and whether an alert message
 * is sent. The factory binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListAuditEventConfiguration : EntityObject
    {
        public Guid AuditEventConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool SendAlertMessage { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class ListAuditEventConfigurationFactory : ObjectFactory<ListAuditEventConfiguration>
    {
        public ListAuditEventConfigurationFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Maps a named setting row with a separate typed slot for each kind of value: bool, Guid, integer
 * and XML text. Nothing here ties a Name to the slot it uses, so readers must know which column a
 * given setting fills. The factory creates and queries rows within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ReplicationSettings : EntityObject
    {
        public bool BoolValue { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid GuidValue { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int IntegerValue { get { return GetValue<int>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string XMLValue { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ReplicationSettingsFactory : ObjectFactory<ReplicationSettings>
    {
        public ReplicationSettingsFactory(ObjectContext context) : base(context) { }
    }
}

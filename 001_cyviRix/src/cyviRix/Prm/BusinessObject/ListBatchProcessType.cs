/*
 * Maps a batch process type row. It holds a name, an AutoStartDetail flag, and two type-name
 * strings, ConfigurationAQN and ProcessAQN. Columns go through GetValue and SetValue. The factory
 * binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListBatchProcessType : EntityObject
    {
        public Guid ListBatchProcessTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool AutoStartDetail { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string ConfigurationAQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ProcessAQN { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListBatchProcessTypeFactory : ObjectFactory<ListBatchProcessType>
    {
        public ListBatchProcessTypeFactory(ObjectContext context) : base(context) { }
    }
}

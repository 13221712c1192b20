using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class StatementBatch : EntityObject
    {
        public Guid StatementActionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid StatementBatchUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class StatementBatchFactory : ObjectFactory<StatementBatch>
    {
        public StatementBatchFactory(ObjectContext context) : base(context) { }
    }
}

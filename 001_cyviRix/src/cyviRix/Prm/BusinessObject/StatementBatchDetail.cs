using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class StatementBatchDetail : StatementBatchDetailBase
    {
    }

    public class StatementBatchDetailFactory : ObjectFactory<StatementBatchDetail>
    {
        public StatementBatchDetailFactory(ObjectContext context) : base(context) { }
    }
}

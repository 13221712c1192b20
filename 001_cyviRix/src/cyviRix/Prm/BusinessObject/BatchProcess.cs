/*
 * Concrete batch process entity over BatchProcessBase, with a factory that creates and loads it in
 * an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class BatchProcess : BatchProcessBase
    {
    }

    public class BatchProcessFactory : ObjectFactory<BatchProcess>
    {
        public BatchProcessFactory(ObjectContext context) : base(context) { }
    }
}

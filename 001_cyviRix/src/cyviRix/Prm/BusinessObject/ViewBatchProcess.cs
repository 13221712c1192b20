using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewBatchProcess : EntityObject
    {
    }

    public class ViewBatchProcessFactory : ObjectFactory<ViewBatchProcess>
    {
        public ViewBatchProcessFactory(ObjectContext context) : base(context) { }
    }
}

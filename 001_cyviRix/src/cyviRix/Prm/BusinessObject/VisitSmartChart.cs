using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitSmartChart : EntityObject
    {
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class VisitSmartChartFactory : ObjectFactory<VisitSmartChart>
    {
        public VisitSmartChartFactory(ObjectContext context) : base(context) { }
    }
}

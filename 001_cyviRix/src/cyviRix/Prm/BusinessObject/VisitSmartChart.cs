/*
 * Ties a visit, by VisitUid, to a smart-chart row whose SmartChartAction children are fetched by
 * this row's VisitSmartChartUid through a list with no setter. VisitSmartChartFactory binds the
 * ObjectFactory base to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitSmartChart : EntityObject
    {
        public Guid VisitSmartChartUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public IEntityObjectList<SmartChartAction> SmartChartActionVisitSmartChart { get { return GetRelatedObjects<SmartChartAction>("VisitSmartChartUid"); } }
    }

    public class VisitSmartChartFactory : ObjectFactory<VisitSmartChart>
    {
        public VisitSmartChartFactory(ObjectContext context) : base(context) { }
    }
}

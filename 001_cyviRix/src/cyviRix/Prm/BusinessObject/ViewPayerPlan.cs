/*
 * Holds a payer plan row that exposes only its insurance carrier's Uid. The factory creates it in
 * an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPayerPlan : EntityObject
    {
        public Guid InsuranceCarrierUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewPayerPlanFactory : ObjectFactory<ViewPayerPlan>
    {
        public ViewPayerPlanFactory(ObjectContext context) : base(context) { }
    }
}

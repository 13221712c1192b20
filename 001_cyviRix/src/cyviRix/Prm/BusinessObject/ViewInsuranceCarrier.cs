/*
 * Declares a row type with no columns of its own, plus a factory that creates it in an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewInsuranceCarrier : EntityObject
    {
    }

    public class ViewInsuranceCarrierFactory : ObjectFactory<ViewInsuranceCarrier>
    {
        public ViewInsuranceCarrierFactory(ObjectContext context) : base(context) { }
    }
}

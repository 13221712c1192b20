/*
 * Declares a row type with no columns of its own, plus a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewLabBillCode : EntityObject
    {
    }

    public class ViewLabBillCodeFactory : ObjectFactory<ViewLabBillCode>
    {
        public ViewLabBillCodeFactory(ObjectContext context) : base(context) { }
    }
}

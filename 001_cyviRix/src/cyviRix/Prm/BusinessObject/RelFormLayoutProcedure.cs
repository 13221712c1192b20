/*
 * Links a form layout to a procedure through their two Guid keys. A factory bound to an
 * ObjectContext builds these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelFormLayoutProcedure : EntityObject
    {
        public Guid FormLayoutUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelFormLayoutProcedureFactory : ObjectFactory<RelFormLayoutProcedure>
    {
        public RelFormLayoutProcedureFactory(ObjectContext context) : base(context) { }
    }
}

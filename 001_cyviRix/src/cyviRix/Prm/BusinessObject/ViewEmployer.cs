/*
 * Entity object with no properties of its own, plus a factory constructed over an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewEmployer : EntityObject
    {
    }

    public class ViewEmployerFactory : ObjectFactory<ViewEmployer>
    {
        public ViewEmployerFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Exposes a person view row that carries only a full name, with a factory that runs lookups of it
 * within a given ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewPersonWeb : EntityObject
    {
        public string FullName { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewPersonWebFactory : ObjectFactory<ViewPersonWeb>
    {
        public ViewPersonWebFactory(ObjectContext context) : base(context) { }
    }
}

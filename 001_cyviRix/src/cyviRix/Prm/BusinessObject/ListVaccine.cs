/*
 * Names a vaccine by its Guid key and a name string, with a factory bound to an ObjectContext;
 * ListTypeofVaccine is a separate type with its own key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListVaccine : EntityObject
    {
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VaccineUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ListVaccineFactory : ObjectFactory<ListVaccine>
    {
        public ListVaccineFactory(ObjectContext context) : base(context) { }
    }
}

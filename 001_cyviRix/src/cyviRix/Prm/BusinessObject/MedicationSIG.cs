using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MedicationSIG : MedicationSIGBase
    {
        public ListMedicationRoute GetRoute() { return string.IsNullOrEmpty(Route) ? null : new ListMedicationRouteFactory(Context).FindFirst("Name = {0}", Route); }
        public void SetRoute(ListMedicationRoute route) { Route = route == null ? null : route.Name; }
    }

    public class MedicationSIGFactory : ObjectFactory<MedicationSIG>
    {
        public MedicationSIGFactory(ObjectContext context) : base(context) { }
    }
}

using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Appointment : AppointmentBase
    {
    }

    public class AppointmentFactory : ObjectFactory<Appointment>
    {
        public AppointmentFactory(ObjectContext context) : base(context) { }
    }
}

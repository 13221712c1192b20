using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewCalendarAppointments : EntityObject
    {
    }

    public class ViewCalendarAppointmentsFactory : ObjectFactory<ViewCalendarAppointments>
    {
        public ViewCalendarAppointmentsFactory(ObjectContext context) : base(context) { }
    }
}

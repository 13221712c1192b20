/*
 * Gives the telehealth participant entity a concrete class over its abstract base, plus a factory
 * that creates and loads it in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AppointmentTelehealthParticipant : AppointmentTelehealthParticipantBase
    {
    }

    public class AppointmentTelehealthParticipantFactory : ObjectFactory<AppointmentTelehealthParticipant>
    {
        public AppointmentTelehealthParticipantFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Records a user's entry and exit times for an appointment, keyed by its own
 * RelAppointmentUserHistoryUid. A factory bound to an ObjectContext goes with it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelAppointmentUserHistory : EntityObject
    {
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid RelAppointmentUserHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime UserEntryDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Both dates are non-nullable DateTime, so there is no null to mark an exit time that has
        /// not been recorded.
        /// </summary>
        public DateTime UserExitDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid UserUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelAppointmentUserHistoryFactory : ObjectFactory<RelAppointmentUserHistory>
    {
        public RelAppointmentUserHistoryFactory(ObjectContext context) : base(context) { }
    }
}

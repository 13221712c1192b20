/*
 * Maps an appointment status list row: its display order, colour stored as an int, an external ID,
 * and flags for inactive, canceled and shown on the schedule. It also holds a decimal cancellation
 * charge. Columns go through GetValue and SetValue. The factory binds the type to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListAppointmentStatus : EntityObject
    {
        public Guid AppointmentStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public decimal ChargeCancelationFee { get { return GetValue<decimal>(); } set { SetValue(value); } }
        public int Color { get { return GetValue<int>(); } set { SetValue(value); } }
        public int DisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsCanceledStatus { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool ShowOnSchedule { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// These constants equal the DisplayOrder, Inactive and Name property names, so code that
        /// needs those names as strings can avoid literals.
        /// </summary>
        public static class PropertyNames { public const string DisplayOrder = "DisplayOrder"; public const string Inactive = "Inactive"; public const string Name = "Name"; }
    }

    public class ListAppointmentStatusFactory : ObjectFactory<ListAppointmentStatus>
    {
        public ListAppointmentStatusFactory(ObjectContext context) : base(context) { }
    }
}

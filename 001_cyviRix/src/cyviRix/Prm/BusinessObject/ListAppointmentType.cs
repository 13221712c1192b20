/*
 * Maps an appointment type list row. It holds a duration, a colour stored as a string, an external
 * ID, and blocking and inactive flags. It can point to a cancellation-charge procedure. Columns go
 * through GetValue and SetValue. The factory binds the type to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListAppointmentType : EntityObject
    {
        public Guid AppointmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Blocking { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolves the ListProcedure row through the same ChargeCancelationProcedureUid column
        /// that the nullable property below exposes.
        /// </summary>
        public ListProcedure ChargeCancelationProcedure { get { return GetRelatedObject<ListProcedure>("ChargeCancelationProcedureUid"); } set { SetRelatedObject("ChargeCancelationProcedureUid", value); } }
        /// <summary>
        /// Nullable, so an appointment type can have no cancellation procedure at all.
        /// </summary>
        public Guid? ChargeCancelationProcedureUid { get { return GetValue<Guid?>(); } set { SetValue(value); } }
        public string Color { get { return GetValue<string>(); } set { SetValue(value); } }
        public int Duration { get { return GetValue<int>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListAppointmentTypeFactory : ObjectFactory<ListAppointmentType>
    {
        public ListAppointmentTypeFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Stores per-appointment connect data: the appointment key, an opt-out flag and a record held as
 * XML text, plus a factory bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelAppointmentConnect : EntityObject
    {
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool OptOut { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// Kept as a raw string; nothing here parses or validates it.
        /// </summary>
        public string RecordXml { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class RelAppointmentConnectFactory : ObjectFactory<RelAppointmentConnect>
    {
        public RelAppointmentConnectFactory(ObjectContext context) : base(context) { }
    }
}

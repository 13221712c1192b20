/*
 * Maps a lab bill code row through the EntityObject base, with a factory bound to an
 * ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListLabBillCode : EntityObject
    {
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// HL7PartnerUid and InsurancePlanUid are bare Guid columns, not related-object properties,
        /// so reading them never loads the partner or the plan.
        /// </summary>
        public Guid HL7PartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid InsurancePlanUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid LabBillCodeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// A short, not a bool; no meaning is defined here for its values.
        /// </summary>
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
    }

    public class ListLabBillCodeFactory : ObjectFactory<ListLabBillCode>
    {
        public ListLabBillCodeFactory(ObjectContext context) : base(context) { }
    }
}

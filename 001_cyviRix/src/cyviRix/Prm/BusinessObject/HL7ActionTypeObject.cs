/*
 * Ties an object, named by type and key, to an HL7 partner message with an action type and a
 * last-modified time; a factory bound to an object context comes with it.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class HL7ActionTypeObject : EntityObject
    {
        public string ActionType { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid HL7PartnerMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// ObjectType is a free string paired with ObjectUid, and nothing in this class checks that
        /// the two name an existing row.
        /// </summary>
        public string ObjectType { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ObjectUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class HL7ActionTypeObjectFactory : ObjectFactory<HL7ActionTypeObject>
    {
        public HL7ActionTypeObjectFactory(ObjectContext context) : base(context) { }
    }
}

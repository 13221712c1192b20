/*
 * Holds an HL7 id map row with its own key and the key of the HL7 partner it belongs to.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class HL7IdMap : EntityObject
    {
        public Guid HL7IdMapUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid HL7PartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}

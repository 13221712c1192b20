/*
 * An entity object with one Guid column, read and written through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class HospitalRound : EntityObject
    {
        public Guid HospitalRoundUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}

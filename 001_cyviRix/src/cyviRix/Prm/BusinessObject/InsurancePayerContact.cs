/*
 * Entity that carries only its own Uid through the EntityObject value store.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class InsurancePayerContact : EntityObject
    {
        public Guid InsurancePayerContactUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}

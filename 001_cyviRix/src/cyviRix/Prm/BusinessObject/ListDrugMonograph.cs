/*
 * Drug monograph list entity that exposes only its Guid key.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListDrugMonograph : EntityObject
    {
        public Guid ListDrugMonographUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}

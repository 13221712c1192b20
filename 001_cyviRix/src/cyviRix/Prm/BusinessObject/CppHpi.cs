/*
 * Entity exposing only its CppHpiUid key, read and written through GetValue and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class CppHpi : EntityObject
    {
        public Guid CppHpiUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}

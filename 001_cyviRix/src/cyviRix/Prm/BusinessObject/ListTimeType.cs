/*
 * Holds an integer time type value next to an enum naming units from Nothing at 0 to Years at 4;
 * no factory is declared.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListTimeType : EntityObject
    {
        public Guid ListTimeTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int TimeTypeValue { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Casting a TimeTypeValue of 2 gives Weeks, while a stored 7 casts to an unnamed TimeType
        /// value instead of failing.
        /// </summary>
        public enum TimeType { Nothing = 0, Days = 1, Weeks = 2, Months = 3, Years = 4 }
    }
}

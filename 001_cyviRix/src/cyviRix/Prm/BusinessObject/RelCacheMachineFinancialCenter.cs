/*
 * Pairs a cache machine with a financial center by Guid and caches one PropertyInfo.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCacheMachineFinancialCenter : EntityObject
    {
        public Guid CacheMachineUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid FinancialCenterUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Resolved by name once; GetProperty yields null if the string stops matching the
        /// property.
        /// </summary>
        public static class Properties { public static readonly System.Reflection.PropertyInfo CacheMachineUid = typeof(RelCacheMachineFinancialCenter).GetProperty("CacheMachineUid"); }
    }
}

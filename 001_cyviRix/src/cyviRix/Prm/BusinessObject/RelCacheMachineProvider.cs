/*
 * Pairs a cache machine with a provider by Guid and caches CacheMachineUid's PropertyInfo in
 * Properties.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCacheMachineProvider : EntityObject
    {
        public Guid CacheMachineUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The name string must match the property, or GetProperty returns null.
        /// </summary>
        public static class Properties { public static readonly System.Reflection.PropertyInfo CacheMachineUid = typeof(RelCacheMachineProvider).GetProperty("CacheMachineUid"); }
    }
}

/*
 * Pairs a cache machine with a UserPRM row by Guid. Properties holds a cached PropertyInfo, and a
 * factory is bound to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelCacheMachineUserPRM : EntityObject
    {
        public Guid CacheMachineUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserPRMUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Looked up once for the type; renaming CacheMachineUid without changing this string
        /// leaves the field null.
        /// </summary>
        public static class Properties { public static readonly System.Reflection.PropertyInfo CacheMachineUid = typeof(RelCacheMachineUserPRM).GetProperty("CacheMachineUid"); }
    }

    public class RelCacheMachineUserPRMFactory : ObjectFactory<RelCacheMachineUserPRM>
    {
        public RelCacheMachineUserPRMFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Maps a cache entity that exposes only a consent details text, with a factory for querying or
 * creating it in a context.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class AccountResponsiblePartyCreditCardAuthorizationCache : EntityObject
    {
        public string ConsentDetails { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class AccountResponsiblePartyCreditCardAuthorizationCacheFactory : ObjectFactory<AccountResponsiblePartyCreditCardAuthorizationCache>
    {
        public AccountResponsiblePartyCreditCardAuthorizationCacheFactory(ObjectContext context) : base(context) { }
    }
}

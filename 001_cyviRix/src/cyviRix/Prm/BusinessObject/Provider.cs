using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Provider : ProviderBase { }

    public class ProviderFactory : ObjectFactory<Provider>
    {
        public ProviderFactory(ObjectContext context) : base(context) { }
    }
}

using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ProviderDirectory : ProviderDirectoryBase { }

    public class ProviderDirectoryFactory : ObjectFactory<ProviderDirectory>
    {
        public ProviderDirectoryFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Holds a provider search row that exposes only the provider's person Uid. The factory creates
 * such rows in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindProvider : EntityObject
    {
        public Guid PersonUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class ViewFindProviderFactory : ObjectFactory<ViewFindProvider>
    {
        public ViewFindProviderFactory(ObjectContext context) : base(context) { }
    }
}

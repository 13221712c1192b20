using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewProvider : EntityObject
    {
        public string PrimaryKeyValues { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewProviderFactory : ObjectFactory<ViewProvider>
    {
        public ViewProviderFactory(ObjectContext context) : base(context) { }
    }
}

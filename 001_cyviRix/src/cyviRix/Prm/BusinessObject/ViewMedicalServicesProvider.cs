using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewMedicalServicesProvider : EntityObject
    {
    }

    public class ViewMedicalServicesProviderFactory : ObjectFactory<ViewMedicalServicesProvider>
    {
        public ViewMedicalServicesProviderFactory(ObjectContext context) : base(context) { }
    }
}

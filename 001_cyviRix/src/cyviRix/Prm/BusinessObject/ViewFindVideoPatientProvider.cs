using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindVideoPatientProvider : EntityObject
    {
    }

    public class ViewFindVideoPatientProviderFactory : ObjectFactory<ViewFindVideoPatientProvider>
    {
        public ViewFindVideoPatientProviderFactory(ObjectContext context) : base(context) { }
    }
}

using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindPatient : EntityObject
    {
    }

    public class ViewFindPatientFactory : ObjectFactory<ViewFindPatient>
    {
        public ViewFindPatientFactory(ObjectContext context) : base(context) { }
    }
}

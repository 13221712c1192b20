using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class TransmissionData : EntityObject
    {
    }

    public class TransmissionDataFactory : ObjectFactory<TransmissionData>
    {
        public TransmissionDataFactory(ObjectContext context) : base(context) { }
    }
}

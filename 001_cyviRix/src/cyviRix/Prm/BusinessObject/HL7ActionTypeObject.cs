using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class HL7ActionTypeObject : EntityObject
    {
    }

    public class HL7ActionTypeObjectFactory : ObjectFactory<HL7ActionTypeObject>
    {
        public HL7ActionTypeObjectFactory(ObjectContext context) : base(context) { }
    }
}

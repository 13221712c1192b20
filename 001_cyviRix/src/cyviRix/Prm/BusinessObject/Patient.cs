using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class Patient : PatientBase { }

    public class PatientFactory : ObjectFactory<Patient>
    {
        public PatientFactory(ObjectContext context) : base(context) { }
    }
}

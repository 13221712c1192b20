using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class MedicationSIG : MedicationSIGBase { }

    public class MedicationSIGFactory : ObjectFactory<MedicationSIG>
    {
        public MedicationSIGFactory(ObjectContext context) : base(context) { }
    }
}

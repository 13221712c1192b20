using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelFormLayoutClinicalNoteType : EntityObject
    {
        public string FormLayout { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class RelFormLayoutClinicalNoteTypeFactory : ObjectFactory<RelFormLayoutClinicalNoteType>
    {
        public RelFormLayoutClinicalNoteTypeFactory(ObjectContext context) : base(context) { }
    }
}

using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListCustomNotePrint : EntityObject
    {
        public Guid ListCustomNotePrintUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string LoadParametersFromXml { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListCustomNotePrintFactory : ObjectFactory<ListCustomNotePrint>
    {
        public ListCustomNotePrintFactory(ObjectContext context) : base(context) { }
    }
}

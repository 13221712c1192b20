using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewResponsibleParty : EntityObject
    {
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewResponsiblePartyFactory : ObjectFactory<ViewResponsibleParty>
    {
        public ViewResponsiblePartyFactory(ObjectContext context) : base(context) { }
    }
}

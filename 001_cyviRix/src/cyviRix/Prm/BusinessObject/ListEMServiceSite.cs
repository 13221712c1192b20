using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEMServiceSite : EntityObject
    {
        public Guid ListEMServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string PlaceOfService { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PlaceOfServiceDetail { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TypeOfService { get { return GetValue<string>(); } set { SetValue(value); } }
        public enum PlaceOfServiceTypes { Undefined = 0 }
    }

    public class ListEMServiceSiteFactory : ObjectFactory<ListEMServiceSite>
    {
        public ListEMServiceSiteFactory(ObjectContext context) : base(context) { }
    }
}

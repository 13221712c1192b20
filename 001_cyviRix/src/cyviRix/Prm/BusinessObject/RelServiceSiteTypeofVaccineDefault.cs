using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelServiceSiteTypeofVaccineDefault : EntityObject
    {
        public string TypeofVaccineDefault { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class RelServiceSiteTypeofVaccineDefaultFactory : ObjectFactory<RelServiceSiteTypeofVaccineDefault>
    {
        public RelServiceSiteTypeofVaccineDefaultFactory(ObjectContext context) : base(context) { }
    }
}

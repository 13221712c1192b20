using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelServiceSiteTypeofVaccineDefault : EntityObject
    {
    }

    public class RelServiceSiteTypeofVaccineDefaultFactory : ObjectFactory<RelServiceSiteTypeofVaccineDefault>
    {
        public RelServiceSiteTypeofVaccineDefaultFactory(ObjectContext context) : base(context) { }
    }
}

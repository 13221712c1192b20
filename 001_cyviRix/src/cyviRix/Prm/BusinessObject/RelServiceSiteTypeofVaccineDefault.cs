/*
 * An entity linking to a vaccine type default. The link is exposed as the TypeofVaccineDefaultUid
 * column and as the TypeofVaccineDefault object resolved through that column name. The factory
 * creates and queries the rows within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelServiceSiteTypeofVaccineDefault : EntityObject
    {
        public TypeofVaccineDefault TypeofVaccineDefault { get { return GetRelatedObject<TypeofVaccineDefault>("TypeofVaccineDefaultUid"); } set { SetRelatedObject("TypeofVaccineDefaultUid", value); } }
        public Guid TypeofVaccineDefaultUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class RelServiceSiteTypeofVaccineDefaultFactory : ObjectFactory<RelServiceSiteTypeofVaccineDefault>
    {
        public RelServiceSiteTypeofVaccineDefaultFactory(ObjectContext context) : base(context) { }
    }
}

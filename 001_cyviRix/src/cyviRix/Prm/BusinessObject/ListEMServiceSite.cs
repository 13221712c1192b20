/*
 * Service site list entry that maps a site to an ANSICode and three integer service codes, with
 * its ObjectContext-bound factory. Each property reads and writes through the inherited GetValue
 * and SetValue.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListEMServiceSite : EntityObject
    {
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ListEMServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int PlaceOfService { get { return GetValue<int>(); } set { SetValue(value); } }
        public int PlaceOfServiceDetail { get { return GetValue<int>(); } set { SetValue(value); } }
        public int TypeOfService { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// PlaceOfServiceTypes names only Undefined = 0. PlaceOfService is stored as a plain int,
        /// so comparing it with this enum needs an explicit cast.
        /// </summary>
        public enum PlaceOfServiceTypes { Undefined = 0 }
    }

    public class ListEMServiceSiteFactory : ObjectFactory<ListEMServiceSite>
    {
        public ListEMServiceSiteFactory(ObjectContext context) : base(context) { }
    }
}

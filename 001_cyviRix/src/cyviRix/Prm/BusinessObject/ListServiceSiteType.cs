/*
 * Describes a service site type with a Guid key, an ANSI code and a name; ListServiceSiteBase
 * links to it through ServiceSiteTypeUid, and the factory builds types in an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListServiceSiteType : EntityObject
    {
        public Guid ListServiceSiteTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ANSICode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ListServiceSiteTypeFactory : ObjectFactory<ListServiceSiteType>
    {
        public ListServiceSiteTypeFactory(ObjectContext context) : base(context) { }
    }
}

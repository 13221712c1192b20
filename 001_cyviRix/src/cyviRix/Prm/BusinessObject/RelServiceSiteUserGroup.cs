/*
 * Maps a row that ties a user group to a service site, with a plain bool for inactive. Each link
 * is exposed both as its Guid column and as the list object resolved through that column name, so
 * the two views share one key. The factory works within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class RelServiceSiteUserGroup : EntityObject
    {
        /// <summary>
        /// This is a bool, unlike the Inactives enum that RelServiceSitePersonWebBase uses for its
        /// own Inactive column.
        /// </summary>
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid UserGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public ListServiceSite ServiceSite { get { return GetRelatedObject<ListServiceSite>("ServiceSiteUid"); } set { SetRelatedObject("ServiceSiteUid", value); } }
        public ListUserGroup UserGroup { get { return GetRelatedObject<ListUserGroup>("UserGroupUid"); } set { SetRelatedObject("UserGroupUid", value); } }
    }

    public class RelServiceSiteUserGroupFactory : ObjectFactory<RelServiceSiteUserGroup>
    {
        public RelServiceSiteUserGroupFactory(ObjectContext context) : base(context) { }
    }
}

/*
 * Holds a name and a group type for a row listing users, user groups and facility portal groups.
 * The factory creates these rows within an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindUserAndUserGroupAndFacilityPortalGroup : EntityObject
    {
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// UserGroupType is the only column that tells what kind of entry a row is.
        /// </summary>
        public string UserGroupType { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class ViewFindUserAndUserGroupAndFacilityPortalGroupFactory : ObjectFactory<ViewFindUserAndUserGroupAndFacilityPortalGroup>
    {
        public ViewFindUserAndUserGroupAndFacilityPortalGroupFactory(ObjectContext context) : base(context) { }
    }
}

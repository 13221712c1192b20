/*
 * Holds one user, user-group or portal-person row for a web search. It gives first and last name,
 * a combined Name and the group type.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindUserUserGroupFacilityPortalPersonWeb : EntityObject
    {
        public string FirstName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string LastName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string UserGroupType { get { return GetValue<string>(); } set { SetValue(value); } }
    }
}

/*
 * An identity that, when constructed, loads the user's security access control string and group
 * memberships from the server and database it is given. Loading happens once, in the constructor,
 * so every construction reaches the database. After that, SecurityAccessControl and IsInGroup
 * answer from the data held in memory.
 */
using cyviRix.Framework.Security;
using cyviRix.Framework.Context;
using cyviRix.FrameworkBO;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace FrameworkBO.WebServices
{
    /// <summary>
    /// PrmIdentity that also carries the user's security access control and user groups
    /// </summary>
    /// 
    public class PrmIdentitySecurity : PrmIdentity
    {
        protected SecurityAccessControl sac;
        protected List<UserGroup> groups;
        
        /// <summary>
        /// A name and uid pair; once constructed, outside code can only read it through the
        /// properties.
        /// </summary>
        public class UserGroup
        {
            public UserGroup(Guid groupUid, string name)
            {
                this.groupUid = groupUid;
                this.name = name;
            }

            protected Guid groupUid;
            public Guid GroupUid
            {
                get { return groupUid; }
            }

            protected string name;
            public string Name
            {
                get { return name; }
            }
        }
        
        public PrmIdentitySecurity(string username, Guid uid, string sid, bool isAuthenticated, string server, string database, string sessionId)
            : base(username, uid, sid, isAuthenticated, server, database, sessionId)
        {
            // Built from the same server and database passed to the base identity, so permissions
            // and groups come from the user's own database.
            DBContext context = new DBContext(server, database);

            // The object context is disposed at the end of the using block, after the group list
            // has been fully copied into UserGroup objects.
            using (ObjectContext objectContext = context.GetObjectContext(nameof(PrmIdentitySecurity), true))
            {
                string sacString = new SecurityAccessControlLoader().GetSAC(context, uid, false, true);
                sac = new SecurityAccessControl(sacString);

                groups = new List<UserGroup>();

                // Fetches group rows through "LoadUserGroup", keyed by the user's uid; each row
                // becomes one UserGroup, so duplicate rows produce duplicate entries.
                IEntityObjectList<cyviRix.Prm.BusinessObject.UserUserGroups> groupsList = objectContext.FetchEntityList<cyviRix.Prm.BusinessObject.UserUserGroups>("LoadUserGroup", new object[] { "@userUid", uid });

                foreach (var item in groupsList)
                {
                    groups.Add(new UserGroup(item.UserGroupUid, item.Name));
                }
            }
        }
        
        public SecurityAccessControl SecurityAccessControl
        {
            get { return sac; }
        }
        
        /// <summary>
        /// A linear scan by uid; returns false when the list is empty or no group has that uid.
        /// </summary>
        public bool IsInGroup(Guid userGroupUid)
        {
            foreach (UserGroup item in groups)
            {
                if (item.GroupUid == userGroupUid)
                {
                    return true;
                }
            }

            return false;
        }
    }


}

/*
 * Answers whether a user belongs to a group, searching nested group membership breadth first with
 * one member query for each group reached.
 */
using System;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Security.Authorization.Group
{
    public static class UserGroupExtensions
    {
        /// <summary>
        /// Whether the user is a member of the group, directly or through a group that is itself a member.
        /// </summary>
        public static bool HasUserInGroup(this ListUserGroup group, Guid userUid)
        {
            var factory = new UserGroupMemberFactory(group.Context);
            // Each group uid is expanded only once. For example, if A holds B and B holds A, then
            // A and B are searched once each and A's second turn is skipped, so the queue empties
            // instead of looping.
            var visited = new HashSet<Guid>();
            var pending = new Queue<Guid>();
            pending.Enqueue(group.ListUserGroupUid);
            while (pending.Count > 0)
            {
                var groupUid = pending.Dequeue();
                if (!visited.Add(groupUid))
                {
                    continue;
                }
                foreach (UserGroupMember member in factory.Find("UserGroupUid = {0}", groupUid))
                {
                    if (member.MemberUserUid == userUid)
                    {
                        return true;
                    }
                    // An empty MemberUserGroupUid marks a member that is not a group, so nothing
                    // is queued for it.
                    if (member.MemberUserGroupUid != Guid.Empty)
                    {
                        pending.Enqueue(member.MemberUserGroupUid);
                    }
                }
            }
            // Reached only after every group reachable from the start has been searched without a
            // match.
            return false;
        }
    }
}

/*
 * Turns a set of message routing records into two de-duplicated lists of recipient uids, one for
 * users and one for user groups. CreateDestinations walks the routing uids. For each one,
 * AddDestinationsForMessageRouting loads the routing record and skips it if it is missing or
 * inactive. It then reads the user and group uids stored in the record's XML lists and queries
 * ViewFindUserAndUserGroup, which keeps only the uids the view returns and sorts them by
 * ForeignKeyIndex. The results are appended to Users and UserGroups, which persist on the instance
 * across calls and are de-duplicated only at the end of CreateDestinations.
 */
namespace FrameworkBO.Util
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;
    using Neo.Core.Qualifiers;
    using cyviRix.Framework.Util;

    /// <summary>
    /// Routing when sending messages.
    /// </summary>
    public class MessageRoutingDestinations
    {
        /// <summary>
        /// Trace channel shared by every step, so each routing uid and each resolved user or group
        /// is logged under the same name.
        /// </summary>
        private readonly PrmTracing traceDirectMessage = new PrmTracing("DirectMessage");

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageRoutingDestinations"/> class.
        /// </summary>
        public MessageRoutingDestinations()
        {
            // Both lists start empty, so an instance with no routings resolved reports a
            // DestinationCount of 0 rather than failing on null.
            this.Users = new List<Guid>();
            this.UserGroups = new List<Guid>();
        }

        /// <summary>
        /// Gets the user group uids.
        /// </summary>
        public IList<Guid> UserGroups { get; private set; }

        /// <summary>
        /// Gets the user uids.
        /// </summary>
        public IList<Guid> Users { get; private set; }

        /// <summary>
        /// Gets the count of destinations.
        /// </summary>
        /// <returns>The destination count</returns>
        public int DestinationCount()
        {
            // Counts entries as they stand. After CreateDestinations a uid appears once per list.
            // After calling AddDestinationsForMessageRouting on its own, duplicates are counted:
            // user u1 reached through two routings counts 2.
            return this.Users.Count + this.UserGroups.Count;
        }

        /// <summary>
        /// Creates the destinations.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="messageRoutingUids">The List of uids which contain the routing of users and groups</param>
        public void CreateDestinations(ObjectContext objectContext, IList<Guid> messageRoutingUids)
        {
            // Nothing to resolve, so existing Users and UserGroups are left untouched.
            if (messageRoutingUids == null || !messageRoutingUids.Any())
            {
                return;
            }

            foreach (Guid uid in messageRoutingUids)
            {
                this.traceDirectMessage.TraceInformation("CreateDestinations - Route to Users and UserGroups in ListMessageRouting {0}", uid);
                this.AddDestinationsForMessageRouting(objectContext, uid);
            }

            // De-duplication runs once after all routings, because the same user or group can be
            // listed in several routings. For example, routing A giving users [u1, u2] and routing
            // B giving [u2] leaves Users as [u1, u2]. Entries added by earlier calls are included
            // in this pass too.
            if (this.UserGroups.Any())
            {
                this.UserGroups = this.UserGroups.Distinct().ToList();
            }

            if (this.Users.Any())
            {
                this.Users = this.Users.Distinct().ToList();
            }
        }

        /// <summary>
        /// Process a Uid for MessageRouting
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="messageRoutingUid">The Uid which of the MessageRouting</param>
        public void AddDestinationsForMessageRouting(ObjectContext objectContext, Guid messageRoutingUid)
        {
            ListMessageRouting listMessageRouting = this.FindListMessageRouting(objectContext, messageRoutingUid);

            // Missing and inactive routings are both reported as null by FindListMessageRouting
            // and contribute no destinations.
            if (listMessageRouting == null)
            {
                return;
            }

            // Uids stored in the routing but not returned by the view are dropped here, so only
            // users and groups the view knows reach the lists.
            IEntityObjectList<ViewFindUserAndUserGroup> listOfUsers = this.VerifyUids(objectContext, listMessageRouting);

            this.AddUsersAndUserGroups(listOfUsers);
        }

        /// <summary>
        /// Finds the list message routing.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="messageRoutingUid">The message routing uid.</param>
        /// <returns>The message routing list.</returns>
        private ListMessageRouting FindListMessageRouting(ObjectContext objectContext, Guid messageRoutingUid)
        {
            ListMessageRoutingFactory listMessageRoutingFactory = new ListMessageRoutingFactory(objectContext);

            ListMessageRouting listMessageRouting = listMessageRoutingFactory.FindObject(messageRoutingUid);

            // An inactive routing is treated the same as one that does not exist.
            if (listMessageRouting == null || listMessageRouting.Inactive)
            {
                return null;
            }

            return listMessageRouting;
        }

        /// <summary>
        /// Adds users and user groups to the destination lists.
        /// </summary>
        /// <param name="listOfUsers">The list of users.</param>
        private void AddUsersAndUserGroups(IEntityObjectList<ViewFindUserAndUserGroup> listOfUsers)
        {
            List<Guid> users = new List<Guid>();
            List<Guid> userGroups = new List<Guid>();

            foreach (ViewFindUserAndUserGroup row in listOfUsers)
            {
                // The view marks each row's kind in ForeignKeyIndex: 1 is a user and 2 is a user
                // group. Rows with any other value are ignored.
                if (row.ForeignKeyIndex == 1)
                {
                    this.traceDirectMessage.TraceInformation("CreateDestinations - Route to User {0}", row.UId);
                    users.Add(row.UId);
                }

                if (row.ForeignKeyIndex == 2)
                {
                    this.traceDirectMessage.TraceInformation("CreateDestinations - Route to UserGroup {0}", row.UId);
                    userGroups.Add(row.UId);
                }
            }

            // Concat builds new lists, so the public properties are replaced rather than mutated.
            // Everything already collected is kept ahead of the new uids.
            this.Users = this.Users.Concat(users).ToList();
            this.UserGroups = this.UserGroups.Concat(userGroups).ToList();
        }

        /// <summary>
        /// Verfiys the Uids in ListMessageRouting are Users or UserGroups.
        /// </summary>
        /// <param name="objectContext">The object context.</param>
        /// <param name="lmr">The list message routing object.</param>
        /// <returns>
        /// Returns entity object list and indentifies the user or group based on the ForeignKeyIndex
        /// </returns>
        private IEntityObjectList<ViewFindUserAndUserGroup> VerifyUids(ObjectContext objectContext, ListMessageRouting lmr)
        {
            ViewFindUserAndUserGroupFactory viewFindUserAndUserGroupFactory
                = new ViewFindUserAndUserGroupFactory(objectContext);

            DynamicQualifier qualifier = new DynamicQualifier();
            // Builds one OR condition per uid, matching any view row whose UId equals one of the
            // routing's user or group uids.
            qualifier.AppendMultipleOrCondition(nameof(ViewFindUserAndUserGroup.UId), DynamicQualifier.ComparisonType.Equals, this.AllDestinations(lmr).ToArray());

            IEntityMap entityMap = ObjectContext.EntityMapFactory.GetMap(typeof(ViewFindUserAndUserGroup), true);
            FetchSpecification fetchSpec = new FetchSpecification(entityMap) { Qualifier = qualifier.Qualifer };

            return viewFindUserAndUserGroupFactory.Find(fetchSpec);
        }

        /// <summary>
        /// Create a list of all Uids for Users and Groups in ListMessageRouting
        /// </summary>
        /// <param name="lmr">The list message routing object.</param>
        /// <returns>The list of uids.</returns>
        private IEnumerable<Guid> AllDestinations(ListMessageRouting lmr)
        {
            // User uids come first, then group uids. Which XML list a uid came from is not kept,
            // because the view's ForeignKeyIndex decides whether it ends up as a user or a group.
            List<Guid> listOfUids = lmr.RoutingUserXML.Items.Cast<UidList.item>().Select(item => item.Uid).ToList();

            listOfUids.AddRange(lmr.RoutingUserGroupXML.Items.Cast<UidList.item>().Select(item => item.Uid));

            return listOfUids;
        }
    }
}

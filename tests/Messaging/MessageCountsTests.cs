/*
 * Seeds a user with a group membership, urgencies, messages and two saved filters, then asks
 * IMessageCountsService for counts over three filter uids, limited to two urgencies. The seed is
 * saved before the scope is built, and the service gets its own fresh ObjectContext. The results
 * show which messages count: only open ones, of the filter's message type, assigned to the user or
 * to a group the user belongs to. A uid with no saved filter is left out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AppService.Core.Models.Messages;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// Message center counts through a scope of the start's container: each saved message filter counts the user's open
    /// messages (assigned to the user or to a group of the user) per urgency, for the first urgencies in display
    /// order; a facility portal filter is refused to a user the portal does not route to.
    /// </summary>
    [Collection("Start")]
    public class MessageCountsTests
    {
        [Fact]
        public void EachFilterCountsTheUsersOpenMessagesPerUrgency()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            {
                var context = new ObjectContext();
                // phoneType is an arbitrary message type; only the "Phone" filter names it.
                Guid user = Guid.NewGuid(), group = Guid.NewGuid(), phoneType = Guid.NewGuid();
                var member = new UserGroupMemberFactory(context).CreateObject();
                member.UserGroupUid = group;
                member.MemberUserUid = user;
                // Labels come from the active urgencies in display order, cut to the limit of 2.
                // "Old" has the lowest order but is inactive and skipped, and "Later" is third, so
                // the labels are "Urgent", "Routine Care".
                ListMessageUrgency urgent = AddUrgency(context, "Urgent", 1, unchecked((int)0xFFFF0000));
                ListMessageUrgency routine = AddUrgency(context, "Routine Care", 2, 0x336699);
                AddUrgency(context, "Later", 3, 0);
                AddUrgency(context, "Old", 0, 0).Inactive = true;
                // Phone counts trace to [1, 1]: urgent open to the user counts; routine open to
                // the user's group counts through the membership; routine to the user but
                // completed, urgent of another type, and urgent to an unrelated assignee do not.
                AddMessage(context, phoneType, urgent, user, true, false);
                AddMessage(context, phoneType, routine, group, false, false);
                AddMessage(context, phoneType, routine, user, true, true);
                AddMessage(context, Guid.NewGuid(), urgent, user, true, false);
                AddMessage(context, phoneType, urgent, Guid.NewGuid(), true, false);
                Guid phoneFilter = AddFilter(context, "Phone", phoneType);
                // The portal filter is refused to this user, so it gets the permission message and
                // a null count per urgency instead of zeros.
                Guid portalFilter = AddFilter(context, "Portal", SystemGuid.FacilityPortalMessageType);
                context.SaveChanges();

                MessageCountsDto result;
                using (var scope = new AppServerCompositionRoot())
                {
                    scope.Initialize(host.RuntimeContext.DBConnection);
                    result = scope.GetService<IMessageCountsService>()
                        .GetMessageCounts(new ObjectContext(), user, new List<Guid> { phoneFilter, Guid.NewGuid(), portalFilter }, 2).Result;
                }

                Assert.Equal(new[] { "Urgent", "Routine Care" }, result.UrgencyLabels);
                Assert.Equal(new[] { phoneFilter, portalFilter }, result.MessageCountDetails.Select(d => d.MessageFilterId));
                var phone = result.MessageCountDetails[0];
                Assert.True(phone.HasAccessPermission);
                Assert.Equal(new int?[] { 1, 1 }, phone.UrgencyDetails.Select(u => u.UrgencyCount));
                // The expected codes show the colour written as the hex of its low three bytes:
                // 0xFFFF0000 becomes "#FF0000" and 0x336699 becomes "#336699".
                Assert.Equal(new[] { "#FF0000", "#336699" }, phone.UrgencyDetails.Select(u => u.UrgencyColorCode));
                var portal = result.MessageCountDetails[1];
                Assert.False(portal.HasAccessPermission);
                Assert.Equal("You do not have permission to view Facility Portal messages.", portal.AccessPermissionMessage);
                Assert.Equal(new int?[] { null, null }, portal.UrgencyDetails.Select(u => u.UrgencyCount));
            }
        }

        /// <summary>
        /// Adds an unsaved urgency to the context and returns it so the caller can mark it inactive
        /// or assign it to messages.
        /// </summary>
        static ListMessageUrgency AddUrgency(ObjectContext context, string name, int displayOrder, int color)
        {
            var urgency = new ListMessageUrgencyFactory(context).CreateObject();
            urgency.Name = name;
            urgency.DisplayOrder = displayOrder;
            urgency.Color = color;
            return urgency;
        }

        /// <summary>
        /// Assigns the message to a user or a group as isUser says. Completing it, by the assignee,
        /// takes it out of the open messages the counts include.
        /// </summary>
        static void AddMessage(ObjectContext context, Guid messageType, ListMessageUrgency urgency, Guid assignee, bool isUser, bool complete)
        {
            var message = new MessageFactory(context).CreateObject();
            message.MessageTypeUid = messageType;
            message.MessageUrgencyUid = urgency.MessageUrgencyUid;
            message.AddAssignedToUserOrGroup(assignee, isUser);
            if (complete)
            {
                message.Complete(assignee);
            }
        }

        /// <summary>
        /// The criteria is a findMessageType control carrying the message type Guid; that Guid is
        /// how each filter picks its messages. The uid exists from creation, so it can be returned
        /// before saving.
        /// </summary>
        static Guid AddFilter(ObjectContext context, string name, Guid messageType)
        {
            var filter = new ListFilterFactory(context).CreateObject();
            filter.Name = name;
            filter.Criteria = "<Control Name=\"findMessageType\" Guid=\"" + messageType + "\"/>";
            return filter.FilterUid;
        }
    }
}

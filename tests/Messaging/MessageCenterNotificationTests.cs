/*
 * Creates message-center messages through ITaskMessageCreator and ISystemNotificationCreator and
 * reads back the saved Message, MessageTask and MessageUser rows. Both creators only add objects
 * to the ObjectContext they are handed; nothing is stored until the caller's SaveChanges. A
 * separate reader context then checks the saved rows. The notification test also seeds
 * ViewFindUserAndUserGroup rows, which decide which recipient uids count as known users and
 * groups.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.Messages;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Host;
using Neo.Core;
using Xunit;

namespace FrameworkBO.Tests.Messaging
{
    /// <summary>
    /// The message center's task messages and system notifications, made through the start's container in a scope over
    /// its database and saved by the caller, as the portal jobs do.
    /// </summary>
    [Collection("Start")]
    public class MessageCenterNotificationTests
    {
        [Fact]
        public void TaskMessageGoesToEachUserAndGroupAndInvalidTasksMakeNothing()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var creator = scope.GetService<ITaskMessageCreator>();
                Guid user = Guid.NewGuid(), group = Guid.NewGuid();
                var context = new ObjectContext();
                // Urgency is Guid.Empty, yet the saved message is expected to carry the routine
                // urgency uid.
                var task = new TaskMessageCreator.TaskMessageCreatorDto { Description = "Portal account failed", MessageDetails = "No match", Urgency = Guid.Empty };
                task.NotificationRecipients.Users.Add(user);
                task.NotificationRecipients.Groups.Add(group);
                creator.CreateTaskMessage(context, task);
                // A task with no recipients adds nothing: after saving there is exactly one
                // message, the first one.
                creator.CreateTaskMessage(context, new TaskMessageCreator.TaskMessageCreatorDto { Description = "Nobody to tell" });
                context.SaveChanges();

                var reader = new ObjectContext();
                var message = Assert.Single(new MessageFactory(reader).FindAllObjects());
                Assert.Equal(SystemGuid.TaskMessageType, message.MessageTypeUid);
                Assert.Equal(SystemGuid.MessageUrgency_Routine, message.MessageUrgencyUid);
                Assert.Equal("Portal account failed", message.Header);
                // The task note is the description and the details joined by " \n\n ".
                Assert.Equal("Portal account failed \n\n No match", new MessageTaskFactory(reader).FindObject(message.MessageUid).Note);
                var recipients = new MessageUserFactory(reader).Find("MessageUid = {0}", message.MessageUid);
                // Each recipient gets its own MessageUser row, with either the user uid or the
                // group uid set and the other left empty.
                Assert.Equal(user, recipients.Single(r => r.UserUid != Guid.Empty).UserUid);
                Assert.Equal(group, recipients.Single(r => r.UserGroupUid != Guid.Empty).UserGroupUid);
            }
        }

        [Fact]
        public void SystemNotificationGoesToTheKnownUsersAndGroupsAndNeedsAReason()
        {
            using (var host = ServerHost.Start(TextWriter.Null))
            using (var scope = new AppServerCompositionRoot())
            {
                scope.Initialize(host.RuntimeContext.DBConnection);
                var context = new ObjectContext();
                Guid user = Guid.NewGuid(), group = Guid.NewGuid(), subType = Guid.NewGuid();
                // Seeds one view row typed "User" and one typed "Group"; only these uids are known
                // to the creator.
                foreach (var (uid, type) in new[] { (user, "User"), (group, "Group") })
                {
                    var row = context.CreateObject<ViewFindUserAndUserGroup>();
                    row.UId = uid;
                    row.UserGroupType = type;
                }
                context.SaveChanges();

                var creator = scope.GetService<ISystemNotificationCreator>();
                var writer = new ObjectContext();
                // The only recipient is unknown, so nothing is created and false is returned.
                Assert.False(creator.CreateTextNotification(writer, subType, new List<Guid> { Guid.NewGuid() }, "Payment", "Posted"));
                // A header of only whitespace is refused even with a known user.
                Assert.False(creator.CreateTextNotification(writer, subType, new List<Guid> { user }, " ", "Posted"));
                // The unknown uid in a mixed list is dropped, and the call still succeeds for the
                // known user and group.
                Assert.True(creator.CreateTextNotification(writer, subType, new List<Guid> { user, group, Guid.NewGuid() }, "Portal payment", "A payment of $20.00 was posted."));
                writer.SaveChanges();

                var reader = new ObjectContext();
                // A single notification proves the two refused calls added nothing to the writer
                // context.
                var message = Assert.Single(reader.GetObjects<Message_System_Notification>(new FetchSpecification<Message_System_Notification>()));
                Assert.Equal(subType, message.MessageSubTypeUid);
                Assert.Equal("Portal payment", message.Header);
                Assert.Equal("A payment of $20.00 was posted.", message.MessageDataXML.Notification);
                // Recipient rows point at the notification through its own uid used as MessageUid.
                var recipients = new MessageUserFactory(reader).Find("MessageUid = {0}", message.Message_System_NotificationUid);
                Assert.Equal(new[] { user }, recipients.Where(r => r.UserUid != Guid.Empty).Select(r => r.UserUid));
                Assert.Equal(new[] { group }, recipients.Where(r => r.UserGroupUid != Guid.Empty).Select(r => r.UserGroupUid));
            }
        }
    }
}

/*
 * Creates system notification messages addressed to users or user groups. The Guid overload first
 * turns the uids into ViewFindUserAndUserGroup rows with a single OR query and then calls the list
 * overload. That overload validates the input, logs and returns false on the first problem, and
 * otherwise creates a Message_System_Notification in the given context, fills in its header and
 * XML data, and assigns it to each recipient.
 */
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces.Messages;
using cyviRix.FrameworkBO.ServerLogging;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Messages
{
    public class SystemNotificationCreator : ISystemNotificationCreator
    {
        private readonly ILogByAssemblyLogger _logger;

        public SystemNotificationCreator(ILogByAssemblyLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Uids that match no row are dropped silently; if none match, validation fails with the
        /// empty-recipients error.
        /// </summary>
        public bool CreateTextNotification(ObjectContext objectContext, System.Guid messageSubTypeUid, IList<System.Guid> userOrUserGroups, string reason, string notification)
        {
            var list = GetListOfUserAndUserGroups(objectContext, userOrUserGroups);
            return CreateTextNotification(objectContext, messageSubTypeUid, list, reason, notification);
        }

        /// <summary>
        /// Returns true once the message is built in objectContext; this method does not save the
        /// context. Nothing is created when validation fails.
        /// </summary>
        public bool CreateTextNotification(ObjectContext objectContext, System.Guid messageSubTypeUid, List<ViewFindUserAndUserGroup> userOrUserGroups, string reason, string notification)
        {
            string validationError;

            // The message is created only after all three checks pass, so an invalid call leaves
            // the context unchanged.
            if (!ValidateNotificationInput(userOrUserGroups, reason, notification, out validationError))
            {
                _logger.Instance().ErrorFormat($"SystemNotificationCreator: Unable to create SystemNotification Message. {validationError}");
                return false;
            }

            // The subtype uid and the reason header come directly from the caller; the
            // notification text goes into the message's XML data.
            Message_System_Notification message = objectContext.CreateObject<Message_System_Notification>();
            message.MessageSubTypeUid = messageSubTypeUid;
            message.Header = reason;

            message.MessageDataXML.NotificationType = MessageSystemNotificationData.NotificationTypeEnum.Notification;
            message.MessageDataXML.Notification = notification;

            foreach (ViewFindUserAndUserGroup userOrUserGroup in userOrUserGroups)
            {
                message.AddAssignedToUserOrGroup(userOrUserGroup);
            }

            return true;
        }

        /// <summary>
        /// Checks the recipients, then the notification text, then the reason, and reports only the
        /// first failure. Whitespace-only text counts as missing.
        /// </summary>
        private bool ValidateNotificationInput(List<ViewFindUserAndUserGroup> userOrUserGroups, string reason, string notification, out string validationError)
        {
            if (userOrUserGroups == null || !userOrUserGroups.Any())
            {
                validationError = "Recipients list is null or empty.";
                return false;
            }
            
            if (string.IsNullOrWhiteSpace(notification))
            {
                validationError = "Notification text is null or whitespace.";
                return false;
            }

            if (string.IsNullOrWhiteSpace(reason))
            {
                validationError = "Reason is null or whitespace.";
                return false;
            }

            // No issues found, so return true
            validationError = null;
            return true;
        }

        /// <summary>
        /// Builds a FetchSpecification by hand on the view's entity map so that the qualifier can
        /// hold one OR clause with every uid.
        /// </summary>
        private List<ViewFindUserAndUserGroup> GetListOfUserAndUserGroups(ObjectContext objectContext, IEnumerable<System.Guid> userUserGroups)
        {
            ViewFindUserAndUserGroupFactory _viewFindUserAndUserGroupFactory = new ViewFindUserAndUserGroupFactory(objectContext);

            DynamicQualifier orConditionQualifier = new DynamicQualifier();
            // Each uid becomes an equality test on the UId column, and the tests are joined with
            // OR.
            orConditionQualifier.AppendMultipleOrCondition("UId", DynamicQualifier.ComparisonType.Equal, userUserGroups.ToArray());

            IEntityMap findUserAndUserGroupMap = ObjectContext.EntityMapFactory.GetMap(typeof(ViewFindUserAndUserGroup), true);

            IFetchSpecification fetchSpec = new FetchSpecification(findUserAndUserGroupMap);
            fetchSpec.Qualifier = orConditionQualifier.Qualifer;

            // The result follows the query's row order, not the order of the uids passed in.
            return _viewFindUserAndUserGroupFactory.Find(fetchSpec).ToList();
        }
    }
}

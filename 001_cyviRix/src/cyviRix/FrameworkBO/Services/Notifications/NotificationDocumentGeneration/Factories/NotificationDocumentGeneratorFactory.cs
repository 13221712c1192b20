/*
 * Picks a document generator by format from every INotificationDocumentGeneratorService injected.
 * Each generator's InstanceType attribute InstanceId is parsed as a NotificationDocumentationType
 * and compared with the requested format.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Models;

namespace cyviRix.FrameworkBO.Services.Notifications.NotificationDocumentGeneration.Factories
{
    public class NotificationDocumentGeneratorFactory
        : INotificationDocumentGeneratorFactory
    {
        private readonly IEnumerable<INotificationDocumentGeneratorService> notificationDocumentGenerators;

        public NotificationDocumentGeneratorFactory(
            IEnumerable<INotificationDocumentGeneratorService> notificationDocumentGenerators)
        {
            this.notificationDocumentGenerators = notificationDocumentGenerators;
        }

        public INotificationDocumentGeneratorService GetDocumentGenerator(
            NotificationDocumentationType notificationDocumentationType)
        {
            // The first matching generator in enumeration order wins, so two generators registered
            // for one format cannot both be reached.
            foreach (var notificationDocumentGenerator in notificationDocumentGenerators)
            {
                var instanceTypeAttribute =
                    notificationDocumentGenerator.GetType().GetCustomAttribute<InstanceTypeAttribute>();
                // Every injected generator must carry InstanceTypeAttribute, because its
                // InstanceId is read without a null check. An id that does not parse as an enum
                // name or number is skipped.
                if (!Enum.TryParse(instanceTypeAttribute.InstanceId, out NotificationDocumentationType
                    notificationDocumentGeneratorForType))
                {
                    continue;
                }

                if (notificationDocumentGeneratorForType == notificationDocumentationType)
                {
                    return notificationDocumentGenerator;
                }
            }

            // When nothing matches, the exception message is the parameter name, not the format
            // that was asked for.
            throw new NotImplementedException(nameof(notificationDocumentationType));
        }
    }
}

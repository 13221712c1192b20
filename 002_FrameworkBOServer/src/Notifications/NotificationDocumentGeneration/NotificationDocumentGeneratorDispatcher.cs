/*
 * Routes a document request to the generator registered for the requested
 * NotificationDocumentationType and returns the string that generator produces. The collection is
 * injected, so which types resolve depends on the registered instances, such as the Html and Text
 * generators tagged with matching instance ids.
 */
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Interfaces;
using FrameworkBO.Server.Notifications.NotificationDocumentGeneration.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.Notifications.NotificationDocumentGeneration
{    
    public sealed class NotificationDocumentGeneratorDispatcher : INotificationDocumentGeneratorDispatcher
    {
        private readonly IServiceInstanceCollectionWithEnumId<INotificationDocumentGeneratorService, NotificationDocumentationType> serviceInstanceCollection;

        public NotificationDocumentGeneratorDispatcher(
            IServiceInstanceCollectionWithEnumId<INotificationDocumentGeneratorService, NotificationDocumentationType> serviceInstanceCollection)
        {
            this.serviceInstanceCollection = serviceInstanceCollection;
        }
         
        public string Generate(NotificationDocumentationType notificationDocumentationType, NotificationRequest request)
        {
            // Find picks the generator for the type, and the request is passed through unchanged.
            string content = serviceInstanceCollection.Find(notificationDocumentationType).Generate(request);
            return content;
        }
    }
}

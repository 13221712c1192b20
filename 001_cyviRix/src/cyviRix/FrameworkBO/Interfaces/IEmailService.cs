/*
 * Declares an asynchronous send of a batch of Notification objects, with a sendAsList flag and a
 * Task<bool> result.
 */
using FrameworkBO.Util.NotificationService;
using Neo.Core;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IEmailService
    {
        Task<bool> SendNewMessageAsync(ObjectContext oc, IEnumerable<Notification> notificationDtoList, bool sendAsList);
    }
}

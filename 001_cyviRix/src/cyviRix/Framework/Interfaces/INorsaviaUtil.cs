using System;
using System.Net.Http;
using System.Threading.Tasks;
using AppService.Core.Models.NotificationService;
using Neo.Core;

namespace cyviRix.Framework.Interfaces
{
    /// <summary>
    /// Messages through the Norsavia integration hub: a reporting request sent synchronously (its request id
    /// returned), and a notification request sent to the hub server the practice is matched with.
    /// </summary>
    public interface INorsaviaUtil
    {
        Guid CallNorsaviaSyncForReportingInterface(IDBContext dbContext, string transmissionType, string outgoingMsg);

        Task<HttpResponseMessage> SendNorsaviaMessage(RequestDto request, ObjectContext oc, string httpClientCacheKey);
    }
}

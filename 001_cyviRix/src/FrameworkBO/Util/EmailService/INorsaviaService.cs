/*
 * Declares two overloads for sending a notification request. One takes an object context, and the
 * other takes a base URL and an optional flag to ignore certificates; both take an HTTP client
 * cache key.
 */
using System.Net.Http;
using System.Threading.Tasks;
using AppService.Core.Models.NotificationService;
using Neo.Core;

namespace FrameworkBO.Util.EmailService;

public interface INorsaviaService
{
    Task<HttpResponseMessage> SendNorsaviaMessage(RequestDto request, ObjectContext oc,
        string _httpClientCacheKey);

    Task<HttpResponseMessage> SendNorsaviaMessage(RequestDto request, string baseUrl, string _httpClientCacheKey,
        bool ingoreCertificate = false);
}

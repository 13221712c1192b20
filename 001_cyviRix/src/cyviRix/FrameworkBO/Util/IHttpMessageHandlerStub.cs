/*
 * Exposes a status code and content string alongside a method creating an HttpMessageHandler.
 */
using System.Net;
using System.Net.Http;

namespace cyviRix.FrameworkBO.Util
{
    public interface IHttpMessageHandlerStub
    {
        HttpStatusCode StatusCode { get; }
        string Content { get; }
        HttpMessageHandler CreateMessageHandler();
    }
}

/*
 * Text-response test handlers. HttpMessageHandlerStub forwards every send to a delegate, and
 * HttpMessageHandlerStubBase.Create wraps a delegate that returns a fresh response with a fixed
 * status and a StringContent body. HttpMessageHandlerTestStub keeps status and body as properties
 * and builds that handler on request. The subclasses below only preset the status and a default
 * body, so a test can pass one to a client factory to get a canned answer without network access.
 */
using System.Net;
using System.Net.Http;

namespace cyviRix.FrameworkBO.Util.HttpUtil.Testing
{
    public class HttpMessageHandlerTestStub : HttpMessageHandlerStubBase, IHttpMessageHandlerStub
    {
        public HttpMessageHandlerTestStub(HttpStatusCode httpStatusCode, string responseContent)
        {
            Content = responseContent;

            StatusCode = httpStatusCode;
        }

        public HttpStatusCode StatusCode { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Reads StatusCode and Content at call time; the handler keeps those values even if the
        /// properties change later.
        /// </summary>
        public HttpMessageHandler CreateMessageHandler() => Create(StatusCode, Content);
    }

    public class HttpMessageHandlerResponseStub : HttpMessageHandlerTestStub
    {
        public HttpMessageHandlerResponseStub(HttpStatusCode httpStatus, string responseContent) : base(httpStatus, responseContent)
        {
        }
    }

    public class HttpMessageHandlerOkStub : HttpMessageHandlerResponseStub
    {
        public HttpMessageHandlerOkStub(string responseContent) : base(HttpStatusCode.OK, responseContent)
        {

        }
    }

    public class BadRequestResponse : HttpMessageHandlerResponseStub
    {
        public BadRequestResponse(string responseContent = "Bad Request Mock Data") : base(HttpStatusCode.BadRequest, responseContent)
        {

        }
    }

    public class Unauthorized : HttpMessageHandlerResponseStub
    {
        public Unauthorized(string responseContent = "Unauthorized Response Content Mock Data") : base(HttpStatusCode.Unauthorized, responseContent)
        {

        }
    }

    public class InternalServerError : HttpMessageHandlerResponseStub
    {
        public InternalServerError(string responseContent = "Internal Server Error Mock Data") : base(HttpStatusCode.InternalServerError, responseContent)
        {

        }
    }

    public class PageExpired : HttpMessageHandlerResponseStub
    {
        /// <summary>
        /// HttpStatusCode defines no member for 419, so the number is cast.
        /// </summary>
        public PageExpired(string responseContent = "Session has expired") : base((HttpStatusCode)419, responseContent)
        {

        }
    }

    public class MethodNotAllowed : HttpMessageHandlerResponseStub
    {
        public MethodNotAllowed(string responseContent = "Method not allowed") : base(HttpStatusCode.MethodNotAllowed, responseContent)
        {

        }
    }

    public class NotFound : HttpMessageHandlerResponseStub
    {
        public NotFound(string responseContent = "Resource does not exist") : base(HttpStatusCode.NotFound, responseContent)
        {

        }
    }

    /// <summary>
    /// A test handler whose whole behaviour is the supplied delegate. Each SendAsync awaits the
    /// delegate with the request and cancellation token and returns its response unchanged.
    /// </summary>
    public class HttpMessageHandlerStub : HttpMessageHandler
    {
        private readonly System.Func<HttpRequestMessage, System.Threading.CancellationToken, System.Threading.Tasks.Task<HttpResponseMessage>> _sendAsync;

        public HttpMessageHandlerStub(System.Func<HttpRequestMessage, System.Threading.CancellationToken, System.Threading.Tasks.Task<HttpResponseMessage>> sendAsync)
        {
            _sendAsync = sendAsync;
        }

        protected override async System.Threading.Tasks.Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            var response = await _sendAsync(request, cancellationToken);

            return response;
        }
    }


    public abstract class HttpMessageHandlerStubBase
    {
        protected HttpMessageHandler Create(HttpStatusCode httpStatusCode, string content)
        {
            var messageHandler = new HttpMessageHandlerStub(async (request, cancellationToken) =>
            {
                // A new response and StringContent are built on every call, so one handler can
                // serve several sends, each with its own body. StringContent uses UTF-8 with
                // text/plain.
                var response = new HttpResponseMessage(httpStatusCode)
                {
                    Content = new StringContent(content)
                };

                // FromResult completes at once, so the stub answers without delay and ignores the
                // cancellation token.
                return await System.Threading.Tasks.Task.FromResult(response);
            });

            return messageHandler;
        }
    }
}

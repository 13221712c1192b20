/*
 * Supplies a fallback test handler that answers every request with a fixed non-success status,
 * cast from 465, and a message telling the test to register one handler per sent message.
 * ApHttpClientFactory appends this handler behind the handlers a test sets.
 */
using cyviRix.FrameworkBO.Util.HttpUtil.Testing;

using System.Net;
using System.Net.Http;

namespace cyviRix.FrameworkBO.Util.HttpUtil
{
    public class DefaultHttpMessageHandlerTestStub
    {
        public DefaultHttpMessageHandlerTestStub()
        {

        }

        public class SetHttpMessageHandlerSetupError : HttpMessageHandlerStubBase, IHttpMessageHandlerStub
        {
            public HttpStatusCode StatusCode => (HttpStatusCode)465;

            public string Content => "No HttpMessageHandler available for test, httpClient called too many times or not setup in test, call SetHttpMessageHandler with one HttpMessageHandler for every message sent by test.";

            public HttpMessageHandler CreateMessageHandler()
            {
                return Create(StatusCode, Content);
            }
        }
    }
}

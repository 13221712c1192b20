/*
 * Builds a stub handler that ignores the request and answers each call with a new response. The
 * response carries the given status and a ByteArrayContent over the same byte array, typed with
 * mediaType, PDF by default. When fileName is non-empty, it also gets an attachment
 * Content-Disposition naming that file.
 */
using System.Net;

using System.Net.Http;

using System.Net.Http.Headers;

using System.Threading.Tasks; 


namespace cyviRix.FrameworkBO.Util.HttpUtil.Testing
{
    public abstract class HttpMessageHandlerBinaryStubBase
    {
        protected HttpMessageHandler Create(HttpStatusCode httpStatusCode, byte[] binaryContent, string mediaType = "application/pdf", string fileName = null)
        {
            var messageHandler = new HttpMessageHandlerStub(async (request, cancellationToken) =>
            {
                var response = new HttpResponseMessage(httpStatusCode)
                {
                    Content = new ByteArrayContent(binaryContent)
                };

                response.Content.Headers.ContentType = new MediaTypeHeaderValue(mediaType);
                if(!string.IsNullOrEmpty(fileName))
                {
                    response.Content.Headers.ContentDisposition = new ContentDispositionHeaderValue("attachment")
                    {
                        FileName = fileName
                    };
                }

                // Task.FromResult completes at once, so the handler answers without any real
                // delay.
                return await Task.FromResult(response);
            });

            return messageHandler;
        }
    }
}

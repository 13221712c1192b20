/*
 * Binary counterpart of the text stubs. HttpMessageHandlerBinaryTestStub keeps status, bytes,
 * media type and file name as settable properties and builds its handler from them. The two
 * subclasses only fix arguments, and OkBinaryResponse pins the status to 200 OK.
 */
using System.Net;
using System.Net.Http;

namespace cyviRix.FrameworkBO.Util.HttpUtil.Testing
{
    public class HttpMessageHandlerBinaryTestStub : HttpMessageHandlerBinaryStubBase, IHttpMessageHandlerStub
    {
        public HttpMessageHandlerBinaryTestStub(HttpStatusCode httpStatusCode, byte[] responseContent, string mediaType = "application/pdf", string fileName = null)
        {
            // Content stays null here; the handler built by CreateMessageHandler uses
            // BinaryContent and never reads Content.
            Content = null;

            BinaryContent = responseContent;

            StatusCode = httpStatusCode;
            FileName = fileName;
            MediaType = mediaType;
        }

        public HttpStatusCode StatusCode { get; set; }

        public string Content { get; set; }

        public byte[] BinaryContent { get; set; }
        public string MediaType { get; set; }
        public string FileName { get; set; }

        /// <summary>
        /// Changing a property after this call does not affect an already built handler, because
        /// the values are read when it is created.
        /// </summary>
        public HttpMessageHandler CreateMessageHandler() => Create(StatusCode, BinaryContent, MediaType, FileName);
    }

    public class HttpMessageHandlerBinaryResponseStub : HttpMessageHandlerBinaryTestStub
    {
        public HttpMessageHandlerBinaryResponseStub(HttpStatusCode httpStatus, byte[] BinaryContent, string mediaType = "application/pdf", string fileName = null) : base(httpStatus, BinaryContent, mediaType, fileName)
        {
        }

    }

    public class OkBinaryResponse : HttpMessageHandlerBinaryResponseStub
    {
        public OkBinaryResponse(byte[] BinaryContent, string mediaType = "application/pdf", string fileName = null) : base(HttpStatusCode.OK, BinaryContent, mediaType, fileName)
        {

        }
    }
}

/*
 * Two test stub contracts, each giving a status code and content and creating an
 * HttpMessageHandler; one holds text content, the other holds bytes with a media type and file
 * name.
 */
using System.Net;
using System.Net.Http;


namespace cyviRix.FrameworkBO.Util.HttpUtil.Testing
{
    #region IHttpMessageHandlerStub

    public interface IHttpMessageHandlerStub
    {
        HttpStatusCode StatusCode { get; }
        string Content { get; }

        HttpMessageHandler CreateMessageHandler();
    }

    #endregion IHttpMessageHandlerStub



    #region IHttpMessageHandlerBinaryStub

    public interface IHttpMessageHandlerBinaryStub
    {
        HttpStatusCode StatusCode { get; }
        byte[] Content { get; }
        string MediaType { get; }
        string FileName { get; }

        HttpMessageHandler CreateMessageHandler();
    }

    #endregion IHttpMessageHandlerBinaryStub

}

/*
 * Data shapes for the PointClickCare document upload: the post payload pairs metadata with raw
 * attachment bytes, the reply carries the new document id, and PCCResponse<T> wraps any call's
 * data, HTTP status and error details.
 */
using System.CodeDom;
using System.Net;
using System.Net.Http;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare.DTO
{
    public class PCCPostDocumentDto
    {
        public PCCDocumentMetaData documentMetaData { get; set;}
        public byte[] attachmentContent { get; set;}
    }
    public class PCCDocumentMetaData
    {
        public string documentName { get; set; }
        public int documentCategory { get; set; }
        public string effectiveDate {  get; set; }
    }   

    public class PCCDocumentRespDto
    {
       public  string documentId { get; set;}
    }
    public class PCCResponse<T>
    {

        public PCCResponse()
        {
            // Starts as failed, so a wrapper that no step updates reads as an error.
            hasError = true;
        }
        public bool hasError { get; set; }
        public HttpResponseMessage responseMessage { get; set; }
        public HttpStatusCode statusCode { get; set; }
        public T data { get; set; }
        public PCCErrorDetails errorDetails { get; set; }
    }
}

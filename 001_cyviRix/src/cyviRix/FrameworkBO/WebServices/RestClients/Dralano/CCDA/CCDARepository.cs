/*
 * Sends a document to a remote validation service with a client certificate and turns the reply
 * into an ErrorDto. Setup must run first: it stores the certificate utility and builds the
 * HttpClient, attaching the certificate named by _certName, and later calls return without
 * changes. Validate posts the bytes as multipart form data with query parameters and reads the
 * body. It deserializes the body only on HTTP 200 and otherwise maps the raw body text.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using AppService.Core.Models.CCDS.Validation;
using FrameworkBO.Util;
using FrameworkBO.WebServices.RestClients.Common.CommonDtos;
using FrameworkBO.WebServices.RestClients.Common.CommonMappers;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.Framework.Exceptions;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Dralano.CCDA
{
    public class CCDARepository : ICCDARepository
    {
        private HttpClient _httpClient;
        private NorsaviaCertificateUtil _certificateUtil;

        private readonly string _certName = "CCDAValidation";

        public CCDARepository()
        {
        }

        public void Setup(NorsaviaCertificateUtil certificateUtil)
        {
            // Once a client exists, later Setup calls do nothing, even when they pass a different
            // certificate utility.
            if (_httpClient != null)
            {
                return;
            }

            _certificateUtil = certificateUtil;

            var clientHandler = new WebRequestHandler();

            var cert = _certificateUtil.GetCertificate(_certName);
            clientHandler.ClientCertificates.Add(cert);

            _httpClient = new HttpClient(clientHandler);
            _httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        public ErrorDto<CCDAValidationResponse> Validate(string baseUrl, byte[] ccd, string fileName)
        {
            // Setup sets this field, so null here means Setup has not run.
            if (_certificateUtil == null)
            {
                throw new DeveloperException("Need to call Setup before calling method.");
            }

            var content = new MultipartFormDataContent();
            content.Add(new StringContent("NegativeTesting_CCDS"), "validationObjective");
            content.Add(new ByteArrayContent(ccd), "ccdaFile", fileName);

            // The collection built from an empty string URL-encodes its values when converted to a
            // string, so a file name with spaces is escaped in the query.
            var queryString = HttpUtility.ParseQueryString(string.Empty);
            queryString["referenceFileName"] = fileName;
            queryString["vocabularyConfig"] = "ccdaReferenceValidatorConfig";

            var url = $"{baseUrl}/referenceccdaservice/?{queryString}";

            var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = content
            };

            // Result blocks the calling thread until the response arrives.
            var response = _httpClient.SendAsync(request).Result;
            var responseContent = response.Content;
            // The body is kept as text so that the fallback mapping below can use it when
            // deserialization is skipped.
            var ccdaResult = responseContent.ReadAsStringAsync().Result;

            CCDAValidationResponse validationResponse = null;
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                validationResponse =
                    JsonConvert.DeserializeObject<CCDAValidationResponse>(responseContent.ReadAsStringAsync().Result);
            }

            // The deserialized response is mapped first. If the status was not 200, or either step
            // gave null, the raw body string goes to the string overload instead.
            var errorDto = validationResponse != null ? ErrorDtoMapper.MapToErrorDto(validationResponse, "") : null;

            if (errorDto == null)
            {
                errorDto = ErrorDtoMapper.MapToErrorDto<CCDAValidationResponse>(ccdaResult);
            }
            
            return errorDto;
        }
    }
}

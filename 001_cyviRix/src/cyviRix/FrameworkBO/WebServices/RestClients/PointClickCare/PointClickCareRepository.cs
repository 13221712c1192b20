/*
 * Uploads a PDF to a patient's record on the PointClickCare API through a fixed chain of calls
 * over one HttpClient that presents a client certificate. postDocument gets an OAuth2
 * client-credentials token, matches exactly one patient, reads the configured facility's pick
 * lists to turn the document category name into its id, and then sends a multipart request. Each
 * step returns a PCCResponse wrapper; the first one with hasError set stops the chain and its
 * first error text is copied into the result. Exceptions are caught and turned into a one-entry
 * error list instead of reaching the caller.
 */
using FrameworkBO.Util;
using cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace cyviRix.FrameworkBO.WebServices.RestClients.PointClickCare
{
    public class PointClickCareRepository
    {
        private string _baseURL;
        private Guid _orgUid;
        private string _clientID;
        private string _secret;
        private string _facId;
        private string _docCatName;
        /// <summary>
        /// Result of the current postDocument call; kept as a field so the catch block can fill it,
        /// and replaced at the start of every call.
        /// </summary>
        private PCCResponse<PCCDocumentRespDto> pCCDocumentResponse;
        private HttpClient _httpClient;
        private NorsaviaCertificateUtil _certificateUtil;
        /// <summary>
        /// Name passed to the certificate util to pick the client certificate sent with every
        /// request.
        /// </summary>
        private readonly string _certName = "PointClickCare";
        public PointClickCareRepository(string clientID, string secret, string baseURL, Guid OrgUid, string facId, string documentCategoryName, NorsaviaCertificateUtil certificateUtil)
        {
            _baseURL = baseURL;
            _orgUid = OrgUid;
            _clientID = clientID;
            _secret = secret;
            _facId = facId;
            _docCatName = documentCategoryName;
            _certificateUtil = certificateUtil;
            // The server is rejected when the platform reports any SSL policy error; otherwise
            // X509Certificate2.Verify on the server certificate must also return true.
            var handler = new WebRequestHandler()
            {
                ServerCertificateValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                {
                    if (sslPolicyErrors != System.Net.Security.SslPolicyErrors.None)
                    {
                        return false;
                    }
                    var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(cert);
                    return certificate.Verify();
                }
            };
            // The client certificate is loaded once here, so every later request on _httpClient
            // presents the same one.
            var x509Certificate = _certificateUtil.GetCertificate(_certName);
            handler.ClientCertificates.Add(x509Certificate);
            _httpClient = new HttpClient(handler);
        }
        public PCCResponse<PCCDocumentRespDto> postDocument(PCCPatientDto pccPatientDto, PCCPostDocumentDto documentDto)
        {
            try
            {
                // Assigned first inside try so the catch block below has a wrapper to write into.
                pCCDocumentResponse = new PCCResponse<PCCDocumentRespDto>();
                //Auth
                var accessTokensResponse = getAccessToken(_httpClient);
                if (accessTokensResponse.hasError)
                {
                    pCCDocumentResponse.hasError = true;
                    // Takes the first error's message and falls back to its detail when the
                    // message is null.
                    pCCDocumentResponse.errorDetails = SetErrorDetails(accessTokensResponse?.errorDetails?.errors[0]?.message ?? accessTokensResponse?.errorDetails?.errors[0]?.detail);
                    return pCCDocumentResponse;
                }
                //Match Patient
                var patientMatchResponse = getPatientMatchResponse(accessTokensResponse.data.access_token, pccPatientDto, _httpClient);
                if (patientMatchResponse.hasError)
                {
                    pCCDocumentResponse.hasError = true;
                    pCCDocumentResponse.errorDetails = SetErrorDetails(patientMatchResponse?.errorDetails?.errors[0]?.message ?? patientMatchResponse?.errorDetails?.errors[0]?.detail);
                    return pCCDocumentResponse;
                }
                //Match Facilitates
                var facilitesMatchResponse = getFacilityMatchResponse(accessTokensResponse.data.access_token, _httpClient);
                if (facilitesMatchResponse.hasError)
                {
                    pCCDocumentResponse.hasError = true;
                    pCCDocumentResponse.errorDetails = SetErrorDetails(facilitesMatchResponse?.errorDetails?.errors[0]?.message ?? facilitesMatchResponse?.errorDetails?.errors[0]?.detail);
                    return pCCDocumentResponse;
                }
                var picklists = facilitesMatchResponse.data.pickList;
                var docCategories = picklists.documentCategories;
                // Case-insensitive match on description: a configured name "Lab Results" matches
                // "LAB RESULTS"; Find returns the first match.
                var documentCatDto = docCategories.Find(cat => cat.description.ToLower() == _docCatName.ToLower());
                if (documentCatDto == null)
                {
                    // Thrown to reach the catch below, which turns this text into the returned
                    // error.
                    throw new Exception($"Document Category: {_docCatName} not found");
                }
                else
                {
                    // Must be set before the metadata is serialized below, since the category id
                    // travels in the metadata part.
                    documentDto.documentMetaData.documentCategory = documentCatDto.id;
                }

                //Post Document
                var request = new HttpRequestMessage(HttpMethod.Post, $"{_baseURL}/api/public/preview1/orgs/{_orgUid}/patients/{patientMatchResponse?.data?.data[0]?.patientId}/documents");
                request.Headers.Add("Authorization", "Bearer " + accessTokensResponse.data.access_token);

                // Two parts: the PDF bytes under "file" with the file name documentName plus
                // ".pdf", and the whole metadata object as JSON under "metadata".
                var content = new MultipartFormDataContent();
                var byteArrayContent = new ByteArrayContent(documentDto.attachmentContent);
                byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/pdf");
                content.Add(byteArrayContent, "file", $"{documentDto.documentMetaData.documentName}.pdf");
                content.Add(new StringContent(JsonConvert.SerializeObject(documentDto.documentMetaData), Encoding.UTF8, "application/json"), "metadata");

                request.Content = content;

                // The send and read block on their tasks; the body is read before checking the
                // status because error replies are parsed as well.
                var response = _httpClient.SendAsync(request).Result;
                string result = response.Content.ReadAsStringAsync().Result;
                // On a non-success status the body is parsed as PCCErrorDetails instead of as the
                // document reply.
                pCCDocumentResponse.hasError = !response.IsSuccessStatusCode;
                if (response.IsSuccessStatusCode)
                {
                    pCCDocumentResponse.data = JsonConvert.DeserializeObject<PCCDocumentRespDto>(result);
                }
                else
                {
                    pCCDocumentResponse.hasError = !response.IsSuccessStatusCode;
                    pCCDocumentResponse.errorDetails = JsonConvert.DeserializeObject<PCCErrorDetails>(result);
                }

            }
            catch (Exception e)
            {
                // Any exception from the earlier steps, the category search, serialization or the
                // send ends here with its message as the only error.
                pCCDocumentResponse.hasError = true;
                pCCDocumentResponse.errorDetails = SetErrorDetails(e.Message);
            }
            return pCCDocumentResponse;
        }

        /// <summary>
        /// Gets the facility _facId with the optional pickList field included. A success parses the
        /// body as PCCFacility; a non-success status parses it as PCCErrorDetails; an exception
        /// becomes a single error built from its message.
        /// </summary>
        public PCCResponse<PCCFacility> getFacilityMatchResponse(string accessToken, HttpClient httpClient)
        {
            PCCResponse<PCCFacility> pCCResponse = new PCCResponse<PCCFacility>();
            try
            {
                var _requestUri = $"{_baseURL}/api/public/preview1/orgs/{_orgUid}/facs/{_facId}?includeOptionalFields=pickList";
                var request = new HttpRequestMessage(HttpMethod.Get, _requestUri);
                request.Headers.Add("Authorization", "Bearer " + accessToken);
                var response = httpClient.SendAsync(request).Result;
                pCCResponse.hasError = !response.IsSuccessStatusCode;
                string result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    pCCResponse.data = JsonConvert.DeserializeObject<PCCFacility>(result);
                }
                else
                {
                    pCCResponse.errorDetails = JsonConvert.DeserializeObject<PCCErrorDetails>(result);
                }
            }
            catch (Exception e)
            {
                pCCResponse.hasError = true;
                // Uses the stack trace as the error text only when the message is null.
                pCCResponse.errorDetails = SetErrorDetails(e.Message ?? e.StackTrace);
            }
            return pCCResponse;
        }
        /// <summary>
        /// Posts the patient DTO as JSON to the patient match endpoint and turns the number of
        /// matches into success or failure.
        /// </summary>
        public PCCResponse<pccPatients> getPatientMatchResponse(string accessToken, PCCPatientDto pccPatientDto, HttpClient httpClient)
        {
            PCCResponse<pccPatients> pCCResponse = new PCCResponse<pccPatients>();
            try
            {
                var _requestUri = $"{_baseURL}/api/public/preview1/orgs/{_orgUid}/patients/match";
                var request = new HttpRequestMessage(HttpMethod.Post, _requestUri);
                request.Headers.Add("Authorization", "Bearer " + accessToken);
                string jsonPayload = JsonConvert.SerializeObject(pccPatientDto);
                request.Content = new StringContent(jsonPayload, Encoding.UTF8, "application/json");
                var response = httpClient.SendAsync(request).Result;
                pCCResponse.hasError = !response.IsSuccessStatusCode;
                string result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    pCCResponse.data = JsonConvert.DeserializeObject<pccPatients>(result);
                    // Two or more matches and zero matches both set hasError, so a successful
                    // result always holds exactly one patient; for example, 2 matches gives "More
                    // than one patient matches detected".
                    if (pCCResponse.data.data.Any() && (pCCResponse.data.data.Count > 1))
                    {
                        pCCResponse.hasError = true;
                        pCCResponse.errorDetails = SetErrorDetails("More than one patient matches detected");
                    } else if (!pCCResponse.data.data.Any())
                    {
                        pCCResponse.hasError = true;
                        pCCResponse.errorDetails = SetErrorDetails("No Patient Match Found");
                    }
                }
                else
                {
                    pCCResponse.errorDetails = JsonConvert.DeserializeObject<PCCErrorDetails>(result);
                }
            }
            catch(Exception e)
            {
                pCCResponse.hasError = true;
                pCCResponse.errorDetails = SetErrorDetails(e.Message ?? e.StackTrace);
            }
            return pCCResponse;
        }
        /// <summary>
        /// Requests a token with the OAuth2 client-credentials grant: the client id and secret go
        /// in an HTTP Basic header and the form body carries only grant_type. postDocument reads
        /// access_token from the result and sends it as a Bearer token on the facility, patient and
        /// document calls.
        /// </summary>
        public PCCResponse<PCCTokenDto> getAccessToken(HttpClient httpClient)
        {
            PCCResponse<PCCTokenDto> pCCResponse = new PCCResponse<PCCTokenDto>();
            try
            {
                var _requestUri = $"{_baseURL}/auth/token";
                var request = new HttpRequestMessage(HttpMethod.Post, _requestUri);
                // For example, client id "abc" and secret "xyz" give "Basic YWJjOnh5eg==", the
                // Base64 of "abc:xyz".
                string authHeader = "Basic " + Convert.ToBase64String(System.Text.ASCIIEncoding.ASCII.GetBytes(string.Format("{0}:{1}", _clientID, _secret)));
                request.Headers.Add("Authorization", authHeader);
                var nvc = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("grant_type", "client_credentials"),
            };
                var req = new FormUrlEncodedContent(nvc);
                request.Content = req;
                var response = httpClient.SendAsync(request).Result;
                pCCResponse.hasError = !response.IsSuccessStatusCode;
                string result = response.Content.ReadAsStringAsync().Result;
                if (response.IsSuccessStatusCode)
                {
                    pCCResponse.data = JsonConvert.DeserializeObject<PCCTokenDto>(result);
                }
                else
                {
                    pCCResponse.errorDetails = JsonConvert.DeserializeObject<PCCErrorDetails>(result);
                }
            }
            catch (Exception e)
            {
                pCCResponse.errorDetails = SetErrorDetails(e.Message ?? e.StackTrace);
            }
            return pCCResponse;
        }
        /// <summary>
        /// Wraps one message in a new PCCErrorDetails with a single entry, the same shape the API
        /// returns, so callers read errors[0] the same way for local and remote errors.
        /// </summary>
        private PCCErrorDetails SetErrorDetails(string errMsg)
        {
            var pccError = new PCCErrorDetail();
            var pccErrors = new PCCErrorDetails();
            pccErrors.errors = new List<PCCErrorDetail>();
            pccError.message = errMsg;
            pccErrors.errors.Add(pccError);
            return pccErrors;
        }
    }
}

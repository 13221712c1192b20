/*
 * Builds requests for the clinical result service and posts each one to _norsaviaURL inside a
 * NorsaviaResource JSON envelope, which names the real target Resource, method, headers and
 * environment. The constructor sets the shared state: the user and patient info, TEST or PROD, and
 * one UTC timestamp that every later request reuses. Before each signed call, a method sets
 * _requestType. GetAuthorization then reads it through getRequestVerbAndUri and CreateDigestString
 * to build an HMAC-SHA256 signature over that timestamp and the identity fields. Every call blocks
 * on the async HTTP methods with .Result and throws with the reason phrase when the status is not
 * OK.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using RestClients.ActX.JsonObjects;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RestClients.ActX.JsonResponseObjects;
using System.Net;

namespace RestClients.ActX
{
    public class ActXRepository
    {
        /// <summary>
        /// Each value maps to one VerbAndURI string in getRequestVerbAndUri; the methods below only
        /// ever select GlobalHL7Alert and Medication.
        /// </summary>
        public enum RequestType { Risk, Medication, TherapyProblem, Profile, CarrierCondition, Alert, GlobalAlert, GlobalHL7Alert, GeneBrowser, PatientAuthorization, PatientProfile, PracticeRequest };
        /// <summary>
        /// Each string is the HTTP verb and the path, each followed by a newline, and forms the
        /// start of the signed digest; its path must match the Resource the request targets, or the
        /// digest names a different path than the one requested.
        /// </summary>
        private static string RiskVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/riskresults\n";
        private static string MedicationVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/medicationresults\n";
        private static string ProblemVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/therapyproblemresults\n";
        private static string ProfileVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/profileresults\n";
        private static string CarrierConditionVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/carrierconditionresults\n";
        private static string AlertVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/alerts\n";
        private static string GlobalAlertVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/globalalerts\n";
        private static string GlobalHL7AlertVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/hl7/globalalerts\n";
        private static string GeneBrowserVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/genebrowser\n";
        private static string PatientAuthorizationVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/patientauthorization\n";
        private static string PatientProfileRequestVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/patientprofilerequest\n";
        private static string PracticeRequestVerbAndURI = "POST\n/clinical-result-service/v1/resultservice/practicerequest\n";
        /// <summary>
        /// Holds the caller's own UserInfo object rather than a copy, so the values the constructor
        /// writes into it are also visible to the caller.
        /// </summary>
        UserInfo _userInfo;
        PatientInfo _patientInfo;

        HttpClient httpClient;
        /// <summary>
        /// Written by each signing method just before GetAuthorization reads it; if
        /// GetAuthorization is called directly before any method has set it, it signs as Risk, the
        /// enum's default (first) value.
        /// </summary>
        RequestType _requestType;
        /// <summary>
        /// Formatted once, in the constructor, as UTC with milliseconds and a trailing Z; the same
        /// string goes into the ActX-Date header and into the digest, so every request from one
        /// instance carries the same time.
        /// </summary>
        string _time;
        string _norsaviaURL;
        string _actXURL;
        /// <summary>
        /// Either "TEST" or "PROD", sent as the envelope's Environment field.
        /// </summary>
        string _testProd;

        public ActXRepository(string norsaviaUrl,string actXURL,bool testMode,UserInfo userInfo,PatientInfo patientInfo)
        {
            var handler = new WebRequestHandler();
            httpClient = new HttpClient(handler);
            _norsaviaURL = norsaviaUrl;
            _actXURL = actXURL;
            if (testMode)
            {
                _testProd = "TEST";
            }
            else
            {
                _testProd = "PROD";
            }

            _userInfo = userInfo;
            _userInfo.Product = "1.0"; //Required value per documentation
            _userInfo.user_type = "PRV"; //Required value per documentation
           
            // These identity fields are overwritten with fixed values, whatever the caller passed
            // in; entity_user_id is also used for the ActX-User header and the digest, so both
            // always carry this fixed value.
            _userInfo.last_name = "Dralano";
            _userInfo.first_name = "Dralano";
            _userInfo.dob = "01/01/2001"; // dummy data to fill in required for the messages object
            _userInfo.entity_user_id = "Dralano";
            _userInfo.status = "Active"; // dummy data
            _userInfo.login_name = "Dralano"; // dummy data
            _userInfo.actx_password = "Dralano"; // dummy data

            _patientInfo = patientInfo;
            _time = DateTime.Now.ToUniversalTime().ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
        }

        /// <summary>
        /// Sends a raw HL7 message without the HMAC signature, authenticating instead with Basic
        /// credentials in the envelope's headers, and returns the thirteenth pipe-separated field
        /// of the reply, or an empty string when the reply is shorter.
        /// </summary>
        public string sendORMPatientAuth(string message)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, _norsaviaURL);
            // The Basic value is the Base64 of ASCII "EntityID:EntitySecret". The inner
            // Content-Type is hl7-v2 because Body holds the raw message, while the outer request
            // content is JSON.
            List<HeaderInfo> Headers = new List<HeaderInfo>
            {
                new HeaderInfo { Key = "Authorization", Value = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(string.Format("{0}:{1}", _userInfo.EntityID, _userInfo.EntitySecret))) },
                new HeaderInfo { Key = "Content-Type", Value = ("application/hl7-v2") },
            };
            
            string body = JsonConvert.SerializeObject(new NorsaviaResource {
                Body = message, 
                Resource = _actXURL + "/clinical-result-service/v1/resultservice/hl7/patientauthorization/", 
                Method = "POST", 
                Action = "ORMHL7Outbound", 
                Async = "true", 
                Environment = _testProd, 
                Service = "ActX", 
                Headers = Headers
            });
            
            // StringContent adds "; charset=utf-8" to the Content-Type header; clearing CharSet
            // leaves the header as plain application/json.
            StringContent lcSC = new StringContent(body, Encoding.UTF8, "application/json");
            lcSC.Headers.ContentType.CharSet = null;
            request.Content = lcSC;
                
            // This check runs after the request has been built but before anything is sent; an
            // empty URL stops here with an exception.
            if (_norsaviaURL == "")
                throw new Exception("No norsavia URL in ActX Partner/Rest Tab");
            HttpResponseMessage response = httpClient.SendAsync(request).Result;
            HttpContent responseContent = response.Content;
            string clinicalResults = responseContent.ReadAsStringAsync().Result;
            if (response.StatusCode != HttpStatusCode.OK)
                throw new Exception(response.ReasonPhrase);

            // Returns should be property 13 of piped list if successful
            string[] statusPipdeElement = clinicalResults.Split('|');
            // Example: a reply "a|b|c|d|e|f|g|h|i|j|k|l" has 12 fields and returns ""; adding a
            // thirteenth field "m" makes index 12, "m", the result.
            if (statusPipdeElement.Length <= 12)
            {
                // Failed Response is 12 Elements Long
                return "";
            }
           else
            {
                return statusPipdeElement[12];
            }
        }

        /// <summary>
        /// Asks for global HL7 alerts for the patient, with critical_only false and resend true,
        /// and expects the reply body to be a JSON array of strings.
        /// </summary>
        public List<string> requestORUPatientResults()
        {
            string serviceURL = string.Format("{0}", _norsaviaURL);
            var request = new HttpRequestMessage(HttpMethod.Post, serviceURL);
            // Must be set before the header list is built, because the first header calls
            // GetAuthorization, which signs the path chosen here.
            _requestType = RequestType.GlobalHL7Alert;
            // Apart from Content-Type, these header values repeat the digest's fields in the same
            // order (country, _time, EntityID, PartnerID, product 1.0, entity_user_id), so they
            // must stay in step with CreateDigestString.
            List<HeaderInfo> Headers = new List<HeaderInfo>
            {
                new HeaderInfo { Key = "ActX-Authorization", Value = this.GetAuthorization() },
                new HeaderInfo { Key = "Content-Type", Value = ("application/json") },
                new HeaderInfo { Key = "ActX-Country", Value = ("US") },
                new HeaderInfo { Key = "ActX-Date", Value = _time },
                new HeaderInfo { Key = "ActX-Entity", Value = _userInfo.EntityID },
                new HeaderInfo { Key = "ActX-Partner", Value = _userInfo.PartnerID },
                new HeaderInfo { Key = "ActX-Partner-Product", Value = ("1.0") },
                new HeaderInfo { Key = "ActX-User", Value = _userInfo.entity_user_id }
            };

            AlertInfo alertInfo = new AlertInfo {
                critical_only = false,
                resend = true,
            };

            RequestInfo requestInfo = new RequestInfo
            {
                audience = "physician",
            };

            AlertRequestResource requestResource = new AlertRequestResource
            {
                alert = alertInfo,
                request = requestInfo,
                user = _userInfo,
                patient = _patientInfo
            };
            // The payload is serialised to a string first and then placed in the envelope's Body,
            // so it travels as an escaped JSON string inside the outer JSON.
            string messages = JsonConvert.SerializeObject(requestResource);

            string body = JsonConvert.SerializeObject(new NorsaviaResource
            {
                Body = messages,
                Resource = _actXURL + "/clinical-result-service/v1/resultservice/hl7/globalalerts",
                Method = "POST",
                Action = "ORUHL7Inbound",
                Async = "true",
                Environment = _testProd,
                Service = "ActX",
                Headers = Headers
            });
            StringContent lcSC = new StringContent(body, Encoding.UTF8, "application/json");
            lcSC.Headers.ContentType.CharSet = null;
            request.Content = lcSC;

            // Unlike sendORMPatientAuth, a null or empty URL returns null here instead of
            // throwing.
            if (string.IsNullOrEmpty(_norsaviaURL))
                return null;
            HttpResponseMessage response = httpClient.SendAsync(request).Result;
            HttpContent responseContent = response.Content;
            string clinicalResults = responseContent.ReadAsStringAsync().Result;
            if (response.StatusCode != HttpStatusCode.OK)
                throw new Exception(response.ReasonPhrase);

            // Newtonsoft throws when the body is not a JSON array of strings; a literal null body
            // yields a null list.
            List<string> Responses = JsonConvert.DeserializeObject<List<string>>(clinicalResults);
            return Responses;
        }
        /// <summary>
        /// Sends a medication request with an empty medication name and reads only the return code:
        /// it returns false when the first result's return_code is 404, and true otherwise.
        /// </summary>
        public bool isPatientActX()
        {
            string serviceURL = string.Format("{0}", _norsaviaURL);
            var request = new HttpRequestMessage(HttpMethod.Post, serviceURL);
            _requestType = RequestType.Medication;
            List<HeaderInfo> Headers = new List<HeaderInfo>
            {
                new HeaderInfo { Key = "ActX-Authorization", Value = this.GetAuthorization() },
                new HeaderInfo { Key = "Content-Type", Value = ("application/json") },
                new HeaderInfo { Key = "ActX-Country", Value = ("US") },
                new HeaderInfo { Key = "ActX-Date", Value = _time },
                new HeaderInfo { Key = "ActX-Entity", Value = _userInfo.EntityID },
                new HeaderInfo { Key = "ActX-Partner", Value = _userInfo.PartnerID },
                new HeaderInfo { Key = "ActX-Partner-Product", Value = ("1.0") },
                new HeaderInfo { Key = "ActX-User", Value = _userInfo.entity_user_id }
            };

            MedicationInfo[] mediactionRequests = new MedicationInfo[1];

            mediactionRequests[0] = new MedicationInfo
            {
                name = "",
                rx_terminology = "rx_norm",
                return_secure_link = true,
            };

            var requestResource = new MedicationRequestResource
            {
                medications = mediactionRequests,
                request = new RequestInfo
                {
                    audience = "physician",
                },
                user = _userInfo,
                patient = _patientInfo
            };
            string messages = JsonConvert.SerializeObject(requestResource);

            var temp = new NorsaviaResource
            {
                Body = messages, 
                Resource = _actXURL + "/clinical-result-service/v1/resultservice/medicationresults"
                ,Method = "POST"
                ,Action = "MedicationResults"
                ,Async = "true"
                ,Environment = _testProd
                ,Service = "ActX"
                ,Headers = Headers
            };

            var body = JsonConvert.SerializeObject(temp);
            StringContent lcSC = new StringContent(body, Encoding.UTF8, "application/json");
            lcSC.Headers.ContentType.CharSet = null;
            request.Content = lcSC;

            HttpResponseMessage response = httpClient.SendAsync(request).Result;
            HttpContent responseContent = response.Content;
            if (response.StatusCode != HttpStatusCode.OK)
                throw new Exception(response.ReasonPhrase);

            string ret = responseContent.ReadAsStringAsync().Result;
            ClinicalResults clinicalResults = JsonConvert.DeserializeObject<ClinicalResults>(ret);
            // Only results[0] is inspected; the return codes of any other results have no effect
            // on the answer.
            if (clinicalResults.results[0].return_code == 404)
                return false;
            else
                return true;
        }
         
        /// <summary>
        /// Uses the same envelope and Medication signature as isPatientActX, but asks about one
        /// named medication and returns the whole deserialised reply.
        /// </summary>
        public ClinicalResults requestMedicationResults(String medName)
        {
            string serviceURL = string.Format("{0}", _norsaviaURL);
            var request = new HttpRequestMessage(HttpMethod.Post, serviceURL);
            _requestType = RequestType.Medication;
            List<HeaderInfo> Headers = new List<HeaderInfo>
            {
                new HeaderInfo { Key = "ActX-Authorization", Value = this.GetAuthorization() },
                new HeaderInfo { Key = "Content-Type", Value = ("application/json") },
                new HeaderInfo { Key = "ActX-Country", Value = ("US") },
                new HeaderInfo { Key = "ActX-Date", Value = _time },
                new HeaderInfo { Key = "ActX-Entity", Value = _userInfo.EntityID },
                new HeaderInfo { Key = "ActX-Partner", Value = _userInfo.PartnerID },
                new HeaderInfo { Key = "ActX-Partner-Product", Value = ("1.0") },
                new HeaderInfo { Key = "ActX-User", Value = _userInfo.entity_user_id }
            };

            MedicationInfo[] mediactionRequests = new MedicationInfo[1];

            mediactionRequests[0] = new MedicationInfo {
                name = medName, 
                rx_terminology = "rx_norm", 
                return_secure_link = true, 
            };

            var requestResource = new MedicationRequestResource {
                medications = mediactionRequests,
                request = new RequestInfo
                {
                    audience = "physician",
                },
                user = _userInfo,
                patient = _patientInfo
            };
            string messages = JsonConvert.SerializeObject(requestResource);

            var temp = new NorsaviaResource {
                Body = messages, 
                Resource = _actXURL + "/clinical-result-service/v1/resultservice/medicationresults",
                Method = "POST",
                Action = "MedicationResults",
                Async = "true",
                Environment = _testProd,
                Service = "ActX",
                Headers = Headers
            };

            var body = JsonConvert.SerializeObject(temp);
            StringContent lcSC = new StringContent(body, Encoding.UTF8, "application/json");
            lcSC.Headers.ContentType.CharSet = null;
            request.Content = lcSC;

            HttpResponseMessage response = httpClient.SendAsync(request).Result;
            HttpContent responseContent = response.Content;
            if (response.StatusCode != HttpStatusCode.OK)
                throw new Exception(response.ReasonPhrase);

            string ret = responseContent.ReadAsStringAsync().Result;
            ClinicalResults clinicalResults = JsonConvert.DeserializeObject<ClinicalResults>(ret);
            return clinicalResults;
        }
        /// <summary>
        /// Sends one MedicationInfo per name, in the array's order, in a single request; an empty
        /// array sends an empty medications list, and a null array throws at medNames.Length.
        /// </summary>
        public ClinicalResults requestMedicationResults(String[] medNames)
        {
            string serviceURL = string.Format("{0}", _norsaviaURL);
            var request = new HttpRequestMessage(HttpMethod.Post, serviceURL);
            _requestType = RequestType.Medication;
            List<HeaderInfo> Headers = new List<HeaderInfo>
            {
                new HeaderInfo { Key = "ActX-Authorization", Value = this.GetAuthorization() },
                new HeaderInfo { Key = "Content-Type", Value = ("application/json") },
                new HeaderInfo { Key = "ActX-Country", Value = ("US") },
                new HeaderInfo { Key = "ActX-Date", Value = _time },
                new HeaderInfo { Key = "ActX-Entity", Value = _userInfo.EntityID },
                new HeaderInfo { Key = "ActX-Partner", Value = _userInfo.PartnerID },
                new HeaderInfo { Key = "ActX-Partner-Product", Value = ("1.0") },
                new HeaderInfo { Key = "ActX-User", Value = _userInfo.entity_user_id }
            };

            MedicationInfo[] mediactionRequests = new MedicationInfo[medNames.Length];
            int count = 0;

            foreach (string s in medNames)
            {
                mediactionRequests[count++] = new MedicationInfo
                {
                    name = s,
                    rx_terminology = "rx_norm",
                    return_secure_link = true,
                };
            }

            var temp = new NorsaviaResource
            {
                Body = JsonConvert.SerializeObject(new MedicationRequestResource
                {
                    medications = mediactionRequests,
                    request = new RequestInfo
                    {
                        audience = "physician",
                    },
                    user = _userInfo,
                    patient = _patientInfo
                })
                     ,Resource = _actXURL + "/clinical-result-service/v1/resultservice/medicationresults"
                     ,Method = "POST"
                     ,Action = "MedicationResults"
                     ,Async = "true"
                     ,Environment = _testProd
                     ,Service = "ActX"
                     ,Headers = Headers
            };

            var body = JsonConvert.SerializeObject(temp);
            StringContent lcSC = new StringContent(body, Encoding.UTF8, "application/json");
            lcSC.Headers.ContentType.CharSet = null;
            request.Content = lcSC;

            // As in the single-name overload, a non-OK HTTP status raises an exception with the
            // reason phrase before deserialisation.
            HttpResponseMessage response = httpClient.SendAsync(request).Result;
            HttpContent responseContent = response.Content;
            if (response.StatusCode != HttpStatusCode.OK)
                throw new Exception(response.ReasonPhrase);

            string ret = responseContent.ReadAsStringAsync().Result;
            ClinicalResults clinicalResults = JsonConvert.DeserializeObject<ClinicalResults>(ret);
            return clinicalResults;
        }
        /// <summary>
        /// The HMAC key is the UTF-8 bytes of PartnerSecret followed directly by EntitySecret (a
        /// null secret adds nothing), and the message is the digest string; the 32-byte result is
        /// returned as a 44-character Base64 string.
        /// </summary>
        public string GetAuthorization()
        {
            string requestVerbAndUri = this.getRequestVerbAndUri(_requestType);
            byte[] temp = Encoding.UTF8.GetBytes(_userInfo.PartnerSecret + _userInfo.EntitySecret);
            string digestString = CreateDigestString(requestVerbAndUri);
            using (var hmac = new HMACSHA256(temp))
            {
                Byte[] mac = hmac.ComputeHash(Encoding.UTF8.GetBytes(digestString));
                return Convert.ToBase64String(mac);
            }
        }
        /// <summary>
        /// The parameter holds both the verb and the path. The digest is those two lines followed
        /// by US, the timestamp, EntityID, PartnerID, 1.0, entity_user_id and the patient id, each
        /// ending in a newline, e.g.
        /// "POST\n/…/medicationresults\nUS\n&lt;time&gt;\n&lt;entity&gt;\n&lt;partner&gt;\n1.0\n&lt;user&gt;\n&lt;patient&gt;\n".
        /// With no patient info, the last line is empty.
        /// </summary>
        private string CreateDigestString(string verb)
        {
            return verb + "US\n" + _time + "\n" + _userInfo.EntityID + "\n" + _userInfo.PartnerID + "\n1.0\n" + _userInfo.entity_user_id + "\n" + (_patientInfo == null ? "" : _patientInfo.entity_patient_id) + "\n";
        }
        /// <summary>
        /// Any enum value without a case returns "", so its digest begins directly with the country
        /// line.
        /// </summary>
        private string getRequestVerbAndUri(ActXRepository.RequestType requestType)
        {
            switch (requestType)
            {
                case ActXRepository.RequestType.Risk:
                    return ActXRepository.RiskVerbAndURI;
                case ActXRepository.RequestType.Medication:
                    return ActXRepository.MedicationVerbAndURI;
                case ActXRepository.RequestType.TherapyProblem:
                    return ActXRepository.ProblemVerbAndURI;
                case ActXRepository.RequestType.Profile:
                    return ActXRepository.ProfileVerbAndURI;
                case ActXRepository.RequestType.Alert:
                    return ActXRepository.AlertVerbAndURI;
                case ActXRepository.RequestType.CarrierCondition:
                    return ActXRepository.CarrierConditionVerbAndURI;
                case ActXRepository.RequestType.GlobalAlert:
                    return ActXRepository.GlobalAlertVerbAndURI;
                case ActXRepository.RequestType.GlobalHL7Alert:
                    return ActXRepository.GlobalHL7AlertVerbAndURI;
                case ActXRepository.RequestType.GeneBrowser:
                    return ActXRepository.GeneBrowserVerbAndURI;
                case ActXRepository.RequestType.PatientAuthorization:
                    return ActXRepository.PatientAuthorizationVerbAndURI;
                case ActXRepository.RequestType.PatientProfile:
                    return ActXRepository.PatientProfileRequestVerbAndURI;
                case ActXRepository.RequestType.PracticeRequest:
                    return ActXRepository.PracticeRequestVerbAndURI;
                default:
                    return "";
            }
        }
    }
}

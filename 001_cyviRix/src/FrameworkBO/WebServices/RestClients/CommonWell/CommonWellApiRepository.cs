/*
 * Sends patient, person, link and document requests to the exchange's REST service by wrapping
 * each one in an XML request envelope and passing it through a synchronous relay. The private
 * constructor runs first for both public constructors, so the environment ("TEST" or "PROD") is
 * fixed before the token maker loads its certificate for that same environment. Every public call
 * follows the same path: it builds a path and optional query or JSON body, calls GetHeaders for a
 * freshly signed bearer token, wraps everything with CreateNorsaviaRequestXDoc, and sends it with
 * SendNorsaviaMessage. The returned envelope string is then parsed, its status compared to the one
 * HTTP code that counts as success, and its decoded body deserialized. The organization id given
 * at construction is shared by the calls that build organization-scoped paths or queries.
 */
using Dapper;
using FrameworkBO.Util;
using FrameworkBO.WebServices.RestClients.Common.CommonDtos;
using FrameworkBO.WebServices.RestClients.Common.CommonMappers;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonResponseObjects;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util;
using cyviRix.FrameworkBO.WebServices.RestClients.CommonWell;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Xml.Linq;
using WebTokenMaker = FrameworkBO.WebServices.RestClients.CommonWell.WebTokenMaker;

namespace FrameworkBO.WebServices.RestClients.CommonWell
{
    /// <summary>
    /// This class wraps the exchange's REST calls as Norsavia XML requests. Each call builds an
    /// envelope, sends it synchronously, reads //response/status, base64-decodes
    /// //response/contents, and maps the result to an ErrorDto. On failure the whole envelope
    /// string becomes the error text.
    /// </summary>
    public class CommonWellApiRepository
    {
        /// <summary>
        /// Organization OID from construction; used as the {0} segment of "/v1/org/{0}/patient..."
        /// paths, as the orgId query value in getMatchingPatients, and as the prefix of subject.id
        /// in findDocuments.
        /// </summary>
        private string _orgId;
        /// <summary>
        /// Used only by findDocuments to turn a FHIR R4 bundle into DocumentInfo entries; each
        /// public constructor falls back to CommonWellFhirMappingService when none is supplied.
        /// </summary>
        private readonly cyviRix.FrameworkBO.WebServices.RestClients.CommonWell.Services.ICommonWellFhirMappingService _fhirMappingService;
        /// <summary>
        /// Created and given its certificate in a public constructor; GetHeaders calls
        /// BuildJwtToken on it for every request, so no token is reused between calls.
        /// </summary>
        private WebTokenMaker wtm;
        /// <summary>
        /// Value sent as the Host header, copied from CommonWellConstants.Host in the private
        /// constructor.
        /// </summary>
        private string host;
        /// <summary>
        /// Passed unchanged to both send paths in SendNorsaviaMessage.
        /// </summary>
        private const string TransmissionType = "CommonWell";
        /// <summary>
        /// First part of the action element; with a method and the environment it forms, for
        /// example, "COMMONWELL-POST-PROD".
        /// </summary>
        private const string CommonWellAction = "COMMONWELL";
        /// <summary>
        /// Environment marker chosen when testMode is true; it ends up in every action name and in
        /// the certificate choice.
        /// </summary>
        private const string Test = "TEST";
        private const string Production = "PROD";

        /// <summary>
        /// Set once in the private constructor and never changed, so the certificate loaded at
        /// construction and every action name use the same environment.
        /// </summary>
        private string environment;

        /// <summary>
        /// Only one of _serverContext and _dbContext is set, depending on the public constructor;
        /// SendNorsaviaMessage checks this field first.
        /// </summary>
        private PRMServerContext _serverContext;
        private IDBContext _dbContext;
        /// <summary>
        /// Always created in the private constructor, but only used when _serverContext is set.
        /// </summary>
        private NorsaviaClientUtil norsaviaClientUtil;
        /// <summary>
        /// This overload sends messages through NorsaviaUtil using the database context, and
        /// leaves _serverContext null.
        /// </summary>
        public CommonWellApiRepository(IDBContext dbContext, bool testMode, string provider, string organizationName,
            string orgOid, string purpose, cyviRix.FrameworkBO.WebServices.RestClients.CommonWell.Services.ICommonWellFhirMappingService fhirMappingService = null)
            : this(testMode, orgOid)
        {
            // The database context is required here, because SendNorsaviaMessage falls back to it
            // whenever there is no server context.
            if (dbContext == null)
            {
                throw new Exception("Must have a valid serverContext or dbContext");
            }

            // The token maker is built with the database context here; it is created after the
            // chained constructor has already set environment.
            wtm = new WebTokenMaker(provider, organizationName, orgOid, purpose, dbContext);
            _dbContext = dbContext;

            if (wtm == null)
            {
                throw new Exception("Token maker was not initialized");
            }

              // The certificate is chosen by environment, which the chained private constructor
              // has already set from testMode.
              wtm.LoadCertificate(this.environment);

            // A null argument, the default, selects the built-in mapping service.
            _fhirMappingService = fhirMappingService ?? new Services.CommonWellFhirMappingService();
        }
        /// <summary>
        /// This overload sends messages through NorsaviaClientUtil using the server context, and
        /// leaves _dbContext null.
        /// </summary>
        public CommonWellApiRepository(PRMServerContext serverContext, bool testMode, string provider, string organizationName,
            string orgOid, string purpose, cyviRix.FrameworkBO.WebServices.RestClients.CommonWell.Services.ICommonWellFhirMappingService fhirMappingService = null)
            : this(testMode, orgOid)
        {
            if (serverContext == null)
            {
                throw new Exception("Must have a valid serverContext or dbContext");
            }

            // Same sequence as the database overload, but the token maker receives the server
            // context.
            wtm = new WebTokenMaker(provider, organizationName, orgOid, purpose, serverContext);
            _serverContext = serverContext;

            if (wtm == null)
            {
                throw new Exception("Token maker was not initialized");
            }

            // Loads the certificate for the environment set by the chained constructor, as in the
            // other overload.
            wtm.LoadCertificate(this.environment);

            _fhirMappingService = fhirMappingService ?? new Services.CommonWellFhirMappingService();
        }

        /// <summary>
        /// Shared setup run before either public constructor body through ": this(testMode,
        /// orgOid)"; it sets only what does not depend on the chosen context.
        /// </summary>
        private CommonWellApiRepository(bool testMode, string orgOid)
        {
            // testMode true gives "TEST", false gives "PROD".
            environment = testMode ? Test : Production;
            _orgId = orgOid;
            host = CommonWellConstants.Host;
            norsaviaClientUtil = new NorsaviaClientUtil();
        }

        /// <summary>
        /// Prefixes "Bearer " to a newly built token; it runs once per request through GetHeaders.
        /// </summary>
        private string getAuthorization()
        {
            return "Bearer " + wtm.BuildJwtToken();
        }

        /// <summary>
        /// Returns the raw response envelope string that every caller parses as XML; the server
        /// context path wins when both could apply, which the constructors prevent.
        /// </summary>
        private string SendNorsaviaMessage(string request)
        {
            if (_serverContext != null)
            {
                return norsaviaClientUtil.SendSyncNorsaviaMessage(_serverContext, TransmissionType, request);
            }
            else
            {
                return NorsaviaUtil.CallNorsaviaSync(_dbContext, TransmissionType, request);
            }
        }

        /// <summary>
        /// A new collection is built for each request, so each request gets its own Authorization
        /// value.
        /// </summary>
        private NameValueCollection GetHeaders()
        {
            var headers = new NameValueCollection();
            // The Host header is forced to the configured exchange host, since the request
            // actually travels through Norsavia.
            headers["Host"] = host;
            headers["Authorization"] = getAuthorization();
            return headers;
        }

        /// <summary>
        /// Only the literal status "fail" throws; an HTTP status such as "404" or "500" passes
        /// through and is handled by each caller's own status comparison.
        /// </summary>
        private void CheckForNorsaviaError(string statusCode)
        {
            if (statusCode == "fail")
            {
                throw new Exception("Norsavia error");
            }
        }

        /// <summary>
        /// Builds &lt;request&gt; holding the action, a new GUID as RequestId, and the content
        /// element. For method "GET" in test mode the action reads "COMMONWELL-GET-TEST", and two
        /// calls never share a RequestId.
        /// </summary>
        private XDocument CreateNorsaviaRequestXDoc(string method, XElement content)
        {
            var requestXDoc = XDocument.Parse("<request/>");

            requestXDoc.Root.Add
            (
                new XElement("action", string.Format("{0}-{1}-{2}", CommonWellAction, method, environment)),
                new XElement("RequestId", Guid.NewGuid().ToString()),
                content
            );

            return requestXDoc;
        }

        #region getPatients

        /// <summary>
        /// Builds the path from _orgId and id: org "1.2.3" with id "42" gives
        /// "/v1/org/1.2.3/patient/42". Success needs status 200 and a non-null deserialized
        /// patient; anything else returns the envelope as error text.
        /// </summary>
        public ErrorDto<PatientResponse> getPatientWithID(string id)
        {
            var url = string.Format("/v1/org/{0}/patient/{1}", _orgId, id);

            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));

            var result = SendNorsaviaMessage(request.ToString());

            // XDocument.Parse throws if the relay returns something other than XML, and that
            // exception reaches the caller.
            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            // The relay failure check comes before decoding, so a "fail" envelope throws before
            // its contents are read.
            CheckForNorsaviaError(status);
            // The contents are decoded before the status is checked, even though only the success
            // branch uses them.
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));
   
            // Only 200 counts as success; other 2xx codes and a body that deserializes to null
            // both fall through to the envelope error.
            if (status == "200")
            {
                var patient = JsonConvert.DeserializeObject<PatientResponse>(response);
                if (patient != null)
                {
                    return patient.MapToErrorDto();
                }
             
            }

            return result.MapToErrorDto<PatientResponse>();
        }

        /// <summary>
        /// Same as getPatientWithID, except the caller supplies the whole path, such as a patient
        /// link taken from an earlier response.
        /// </summary>
        public ErrorDto<PatientResponse> getPatient(string url)
        {
            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));

            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var patient = JsonConvert.DeserializeObject<PatientResponse>(response);

                if (patient != null)
                {
                    return patient.MapToErrorDto();
                }

            }

            return result.MapToErrorDto<PatientResponse>();
        }

        /// <summary>
        /// Searches this organization's patients by last name, birth date, zip and first name, all
        /// sent as query parameters. The list comes from _embedded.patient; a 200 without that
        /// element is returned as an envelope error, not as an empty list.
        /// </summary>
        public ErrorDto<PatientResponse[]> findPatients(string lname, string dob, string zip, string fname)
        {
            var url = string.Format("/v1/org/{0}/patient", _orgId);
            var qs = HttpUtility.ParseQueryString(string.Empty);
            qs["lname"] = lname;
            qs["dob"] = dob;
            qs["zip"] = zip;
            qs["fname"] = fname;

            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), qs));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var patient = JsonConvert.DeserializeObject<BaseResponse<EmbeddedPatient>>(response);

                if (patient != null && patient._embedded != null && patient._embedded.patient != null)
                {
                    return patient._embedded.patient.MapToErrorDto();
                }

            }

            return result.MapToErrorDto<PatientResponse[]>();
        }

        /// <summary>
        /// Creates a patient by POSTing its JSON to the organization's patient path; only status
        /// 201 counts as success.
        /// </summary>
        public ErrorDto<PatientResponse> addPatient(Patient patient)
        {
            string url = string.Format("/v1/org/{0}/patient", _orgId);

            string content = JsonConvert.SerializeObject(patient);

            var request = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null, content));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "201")
            {
                var temp = JsonConvert.DeserializeObject<PatientResponse>(response);

                if (temp != null)
                {
                    return temp.MapToErrorDto();
                }
            }

            return result.MapToErrorDto<PatientResponse>();
        }

        /// <summary>
        /// Updates a patient with a POST, not a PUT, and expects status 200 rather than the 201 of
        /// addPatient.
        /// </summary>
        public ErrorDto<PatientResponse> updatePatient(Patient patient, string patientId, string url = "")
        {
            // A non-empty url takes precedence and patientId is then ignored; with url "" and
            // patientId "7" the path becomes "/v1/org/{org}/patient/7".
            string patientUrl = string.IsNullOrEmpty(url) ? string.Format("/v1/org/{0}/patient/{1}", _orgId, patientId) : url;

            string content = JsonConvert.SerializeObject(patient);

            var request = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(patientUrl, GetHeaders(), null, content));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var temp = JsonConvert.DeserializeObject<PatientResponse>(response);

                if (temp != null)
                {
                    return temp.MapToErrorDto();
                }

            }

            return result.MapToErrorDto<PatientResponse>();
        }

        /// <summary>
        /// Sends a DELETE to the full path given; only status 204 counts as success.
        /// </summary>
        public ErrorDto<bool> deletePatient(string url)
        {
            var request = CreateNorsaviaRequestXDoc("DELETE", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));



            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");


            // Delete-style calls skip CheckForNorsaviaError. A "fail" status therefore comes back
            // as false with the envelope, never as an exception.
            if (status == "204")
            {
                return true.MapToErrorDto();
            }

            // The error form carries false as its value and the whole envelope as its text.
            return false.MapToErrorDto(result);
        }

        #endregion

        #region getPatientLinks

        /// <summary>
        /// Merges a non-surviving patient into a surviving one by sending a "replace" link that
        /// points to "patient/{survivingPatientId}".
        /// </summary>
        public ErrorDto<bool> mergePatient(string nonSurvivingPatientUrl, string survivingPatientId)
        {
            // EnsureTrailingSlash stops "merge" from being glued onto the last segment:
            // ".../patient/5" and ".../patient/5/" both become ".../patient/5/merge".
            var url = EnsureTrailingSlash(nonSurvivingPatientUrl) + "merge";
            var content = new LinkMerge
            {
                link = new Link
                {
                    other = new Reference
                    {
                        reference = "patient/" + survivingPatientId
                    },
                    type = "replace"
                }
            };
            string serializedContent = JsonConvert.SerializeObject(content);

            var request = CreateNorsaviaRequestXDoc("PUT", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null, serializedContent));


            // Like the other 204-style calls, no relay failure check is made here, so "fail"
            // returns false with the envelope as error text.
            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");


            if (status == "204")
            {
                return true.MapToErrorDto();
            }

            return false.MapToErrorDto(result);
        }

        #endregion

        #region networkLink

        /// <summary>
        /// Lists a patient's network links from "{patientUrl}/networkLink".
        /// </summary>
        public ErrorDto<LinkChange[]> getPatientNetworkLinks(string patientUrl)
        {
            var url = string.Format("{0}/networkLink", patientUrl);

            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var patient = JsonConvert.DeserializeObject<BaseResponse<EmbeddedNetworkLink>>(response);

                if (patient != null && patient._embedded != null && patient._embedded.networkLink != null)
                {
                    // Unlike findPatients, a 200 without embedded links is not an error; it falls
                    // through to an empty array returned as success.
                    return patient._embedded.networkLink.MapToErrorDto();
                }

                return new LinkChange[] { }.MapToErrorDto();
            }

            return result.MapToErrorDto<LinkChange[]>();
        }

        /// <summary>
        /// Returns three states: 1 for status 200, 0 with the envelope for 412, and -1 with the
        /// envelope for any other status. The POST has no body and the response contents are never
        /// decoded.
        /// </summary>
        public ErrorDto<int> upgradePatientNetworkLink(string url)
        {
            var request = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);

            if (status == "200")
            {
                return 1.MapToErrorDto();
            }

            if (status == "412")
            {
                return 0.MapToErrorDto(result);
            }

            return (-1).MapToErrorDto(result);
        }

        /// <summary>
        /// Same request and result codes as upgradePatientNetworkLink, applied to the downgrade
        /// path the caller supplies.
        /// </summary>
        public ErrorDto<int> downgradePatientNetworkLink(string url)
        {
            var request = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);


            if (status == "200")
            {
                return 1.MapToErrorDto();
            }

            if (status == "412")
            {
                return 0.MapToErrorDto(result);
            }

            return (-1).MapToErrorDto(result);
        }

        #endregion

        #region getPersons

        /// <summary>
        /// Finds the persons tied to a patient: "/v1/org/x/patient/5" becomes
        /// "/v1/org/x/patient/5/person", with the slash added by EnsureTrailingSlash.
        /// </summary>
        public ErrorDto<PersonResponse[]> findPersons(string patientUrl)
        {
            var url = string.Format("{0}person", EnsureTrailingSlash(patientUrl));

            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var person = JsonConvert.DeserializeObject<BaseResponse<EmbeddedPerson>>(response);

                if (person != null && person._embedded != null && person._embedded.person != null)
                {
                    return person._embedded.person.MapToErrorDto();
                }

            }

            return result.MapToErrorDto<PersonResponse[]>();
        }

        /// <summary>
        /// Creates a person at "/v1/person" and expects status 201.
        /// </summary>
        public ErrorDto<PersonResponse> addNewPerson(Person person)
        {
            var url = "/v1/person";
            string content = JsonConvert.SerializeObject(person);

            var request = CreateNorsaviaRequestXDoc("POST",
                NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null, content));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "201")
            {
                var temp = JsonConvert.DeserializeObject<PersonResponse>(response);

                if (temp != null)
                {
                    return temp.MapToErrorDto();
                }
            }
            else if (status == "409")
            {
                return string.Empty.MapToErrorDto<PersonResponse>(); // returning the result as the error will throw an exception
            }

            return result.MapToErrorDto<PersonResponse>();
        }

        /// <summary>
        /// Reads the patient links at the path given, taken from _embedded.patientLink; a 200
        /// without that element is returned as an envelope error.
        /// </summary>
        public ErrorDto<PatientLinkChange[]> getPatientLink(string url)
        {
            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var personLink = JsonConvert.DeserializeObject<BaseResponse<EmbeddedPatientLinkChange>>(response);
           
                if (personLink != null && personLink._embedded != null && personLink._embedded.patientLink != null)
                {
                    return personLink._embedded.patientLink.MapToErrorDto();
                }
            }

            return result.MapToErrorDto<PatientLinkChange[]>();
        }

        /// <summary>
        /// Links a patient to a person by POSTing the patient path and an optional identifier to
        /// "{personUrl}/patientLink"; only status 201 counts as success.
        /// </summary>
        public ErrorDto<PatientLinkChange> addPatientLinkToPerson(string patientUrl, string personUrl, Identifier identifier = null)
        {
            var url = string.Format("{0}/patientLink", personUrl);
            var content = new PatientLink
            {
                patient = patientUrl,
                identifier = identifier
            };
            string serializedContent = JsonConvert.SerializeObject(content);


            var request = CreateNorsaviaRequestXDoc("POST",
                NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null, serializedContent));
            

            var result = SendNorsaviaMessage(request.ToString());


            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "201")
            {
                var person = JsonConvert.DeserializeObject<PatientLinkChange>(response);
                if (person != null)
                {
                    return person.MapToErrorDto();
                }
            }

            return result.MapToErrorDto<PatientLinkChange>();
        }

        /// <summary>
        /// Replaces link number linkId at "{personUrl}/patientLink/{linkId}" with a POST; success
        /// needs status 200, not the 201 used when adding.
        /// </summary>
        public ErrorDto<PatientLinkChange> updatePatientLink(string patientUrl, string personUrl, int linkId, Identifier identifier = null)
        {
            var url = string.Format("{0}/patientLink/{1}", personUrl, linkId);
            var content = new PatientLink
            {
                patient = patientUrl,
                identifier = identifier
            };
            string serializedContent = JsonConvert.SerializeObject(content);

            var request = CreateNorsaviaRequestXDoc("POST",
                NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null, serializedContent));


            var result = SendNorsaviaMessage(request.ToString());


            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));



            if (status == "200")
            {
                var person = JsonConvert.DeserializeObject<PatientLinkChange>(response);
                if (person != null)
                {
                    return person.MapToErrorDto();
                }
            }

            return result.MapToErrorDto<PatientLinkChange>();
        }

        /// <summary>
        /// Resets one patient link with a PUT that has no body; only status 204 counts as success
        /// and a relay "fail" is not thrown.
        /// </summary>
        public ErrorDto<bool> resetPatientLink(string personUrl, string patientId)
        {
            // Only a slash that is both the first and the last in patientId is removed: "5/"
            // becomes "5", while "a/5/" is left as it is.
            var index = patientId.IndexOf("/");
            if (index != -1 && index == patientId.Length - 1) //trim trailing slash
            {
                patientId = patientId.Substring(0, index);
            }
            var url = string.Format("{0}/patientLink/{1}/reset", personUrl, patientId);

            var request = CreateNorsaviaRequestXDoc("PUT", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");


            if (status == "204")
            {
                return true.MapToErrorDto();
            }

            return false.MapToErrorDto(result);
        }

        /// <summary>
        /// Deletes link linkId under the person; 204 gives true, and anything else, including a
        /// relay "fail", gives false with the envelope.
        /// </summary>
        public ErrorDto<bool> deletePatientLink(string personUrl, string linkId)
        {
            var url = string.Format("{0}/patientLink/{1}", personUrl, linkId);

            var request = CreateNorsaviaRequestXDoc("DELETE", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));


            string result = string.Empty;

            result = SendNorsaviaMessage(request.ToString());


            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");


            if (status == "204")
            {
                return true.MapToErrorDto();
            }

            return false.MapToErrorDto(result);
        }

        #endregion

        #region getPerson

        /// <summary>
        /// Fetches one person at the path given; status 200 with a non-null body gives success.
        /// </summary>
        public ErrorDto<PersonResponse> getPerson(string personUrl)
        {
            var url = personUrl;

            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var temp = JsonConvert.DeserializeObject<PersonResponse>(response);

                if (temp != null)
                {
                    return temp.MapToErrorDto();
                }
            }

            return result.MapToErrorDto<PersonResponse>();
        }

        /// <summary>
        /// Searches all persons, not only this organization's, by an identifier key and its system,
        /// both sent as query parameters.
        /// </summary>
        public ErrorDto<PersonResponse[]> getPersons(string key, string system)
        {
            var qs = HttpUtility.ParseQueryString(string.Empty);
            qs["key"] = key;
            qs["system"] = system;


            var url = string.Format("/v1/person");

            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), qs));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);

            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var person = JsonConvert.DeserializeObject<BaseResponse<EmbeddedPerson>>(response);

                if (person != null && person._embedded != null && person._embedded.person != null)
                {
                    return person._embedded.person.MapToErrorDto();
                }
            }

            return result.MapToErrorDto<PersonResponse[]>();
        }

        /// <summary>
        /// Lists patients that may match a person, limited by the orgId query parameter taken from
        /// _orgId.
        /// </summary>
        public ErrorDto<PatientResponse[]> getMatchingPatients(string personUrl)
        {
            var qs = HttpUtility.ParseQueryString(string.Empty);
            qs["orgId"] = _orgId;
            var url = string.Format("{0}/patientMatch", personUrl);

            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), qs));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var patient = JsonConvert.DeserializeObject<BaseResponse<EmbeddedPatient>>(response);

                if (patient != null && patient._embedded != null && patient._embedded.patient != null)
                {
                    return patient._embedded.patient.MapToErrorDto();
                }

            }

            return result.MapToErrorDto<PatientResponse[]>();
        }

        /// <summary>
        /// Sends a PUT with no body to the path given; only status 204 counts as success and no
        /// relay failure check is made.
        /// </summary>
        public ErrorDto<bool> downgradePatientMatch(string patientDowngradeUrl)
        {
            var request = CreateNorsaviaRequestXDoc("PUT", NorsaViaRestMessage.CreateContentsMessage(patientDowngradeUrl, GetHeaders(), null));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");


            if (status == "204")
            {
                return true.MapToErrorDto();
            }

            return false.MapToErrorDto(result);
        }

        /// <summary>
        /// Replaces a person by POSTing its JSON to the person path and expects status 200.
        /// </summary>
        public ErrorDto<PersonResponse> updatePerson(Person person, string personUrl)
        {
            var url = personUrl;
            string content = JsonConvert.SerializeObject(person);

            var request = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null, content));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var temp = JsonConvert.DeserializeObject<PersonResponse>(response);

                if (temp != null)
                {
                    return temp.MapToErrorDto();
                }

            }

            return result.MapToErrorDto<PersonResponse>();
        }

        /// <summary>
        /// Builds "/v1/person/{personId}" from a bare id, unlike the other person calls, which take
        /// a full path.
        /// </summary>
        public ErrorDto<bool> deletePerson(string personId)
        {
            var url = string.Format("/v1/person/{0}", personId);

            var request = CreateNorsaviaRequestXDoc("DELETE", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");


            if (status == "204")
            {
                return true.MapToErrorDto();
            }

            return false.MapToErrorDto(result);
        }

        /// <summary>
        /// Unenrolls a person with a PUT to "{personUrl}/unenroll"; on status 200 the returned
        /// person record is given back.
        /// </summary>
        public ErrorDto<PersonResponse> unenrollPerson(string personUrl)
        {
            var url = string.Format("{0}/unenroll", personUrl);

            var request = CreateNorsaviaRequestXDoc("PUT", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), null));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);
            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                var temp = JsonConvert.DeserializeObject<PersonResponse>(response);

                if (temp != null)
                {
                    return temp.MapToErrorDto();
                }

            }

            return result.MapToErrorDto<PersonResponse>();
        }

        #endregion

        #region documents

        /// <summary>
        /// Queries the v2 DocumentReference search for current documents by patient identifier and
        /// returns the decoded body unparsed. On 200 the body is the value with empty error text;
        /// otherwise the value is an empty string and the envelope is the error text.
        /// </summary>
        public ErrorDto<string> findDocumentsAsString(string identifier)
        {
            var qs = HttpUtility.ParseQueryString(string.Empty);
            // The identifier value is a system prefix joined to the identifier with "|", in the
            // system|value form of a FHIR token search.
            qs["patient.identifier"] = "http://commonwell.org/fhir/ns/ids|" + identifier;
            qs["status"] = "current";


            var url = string.Format("/v2/DocumentReference");

            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), qs));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);

            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            if (status == "200")
            {
                return ErrorDtoMapper.MapToErrorDto<string>(obj: response, errorText: "");
            }

            return ErrorDtoMapper.MapToErrorDto<string>(obj: string.Empty, errorText: result);
        }

        /// <summary>
        /// Same search against the R4 path, sent with both the older subject.id form and the
        /// patient.identifier form so that either indexing style can match.
        /// </summary>
        public ErrorDto<DocumentInfo[]> findDocuments(string identifier)
        {
            var qs = HttpUtility.ParseQueryString(string.Empty);
            qs["subject.id"] = _orgId + "|" + identifier;  // note this is likely replaced by patient.identifier but need to support
                                                           // for legacy documents indexed without structured demographics
            qs["status"] = "current";
            qs["patient.identifier"] = "http://commonwell.org/fhir/ns/ids|" + identifier;


            var url = string.Format("/v2/R4/DocumentReference");

            var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(url, GetHeaders(), qs));


            var result = SendNorsaviaMessage(request.ToString());

            var responseXml = XDocument.Parse(result);
            var status = XUtil.GetElementValue(responseXml, "//response/status");
            CheckForNorsaviaError(status);

            var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

            // A 200 body is first read as a FHIR R4 bundle. If that deserialization throws, the
            // older DocumentBundle shape is tried next. If both throw, or the older shape has no
            // entries, the raw Norsavia envelope is returned as the error text.
            if (status == "200")
            {
                try
                {
                    // Try to parse FHIR R4 format first
                    var fhirR4Bundle = JsonConvert.DeserializeObject<JsonObjects.CommonWellFhirR4Bundle>(response);

                    // An R4 bundle with a null or empty entry list is returned as a successful
                    // empty array. If the body deserializes to null, reading entry throws, and
                    // that exception, like any thrown by the mapping service, leads to the
                    // fallback below.
                    if (fhirR4Bundle.entry != null && fhirR4Bundle.entry.Any())
                    {
                        var documentInfo = _fhirMappingService.MapFhirR4BundleToDocumentInfo(fhirR4Bundle);
                        return documentInfo.MapToErrorDto();
                    }
                    else
                    {
                        return new DocumentInfo[0].MapToErrorDto(); // Empty result
                    }
                }
                catch (Exception)
                {
                    // Fallback to original format parsing
                    try
                    {
                        // The older bundle shape succeeds whenever entry is non-null, even if it
                        // is empty.
                        var document = JsonConvert.DeserializeObject<DocumentBundle>(response);
                        if (document != null && document.entry != null)
                        {
                            return document.entry.MapToErrorDto();
                        }
                    }
                    catch (Exception)
                    {
                        // Both formats failed, continue to return original response
                    }
                }
            }

            return result.MapToErrorDto<DocumentInfo[]>();
        }

        /// <summary>
        /// endpoint is used as the request path exactly as given. Any exception, including a
        /// Norsavia "fail", reaches the caller.
        /// </summary>
        public ErrorDto<byte[]> retrieveDocument(string endpoint)
        {
            // Stays null only when an exception is thrown, and the catch rethrows, so callers
            // never receive null.
            ErrorDto<byte[]> rtn = null;
            try
            {
                var request = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), null));

                var result = SendNorsaviaMessage(request.ToString());

                var responseXml = XDocument.Parse(result);
                var status = XUtil.GetElementValue(responseXml, "//response/status");
                CheckForNorsaviaError(status);
                var response = Base64Tools.Base64Decode(XUtil.GetElementValue(responseXml, "//response/contents"));

                if (status == "200")
                {
                    // The JSON wrapper is expected to carry the document as base64 text in its
                    // data field.
                    var document = JsonConvert.DeserializeObject<cyviRix.FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects.DocumentRetrievalResponse>(response);
                    if (document != null && !string.IsNullOrEmpty(document.data))
                    {
                        // Convert.FromBase64String throws FormatException on text that is not
                        // valid base64, and that exception reaches the caller.
                        var temp = Convert.FromBase64String(document.data);
                        rtn = temp.MapToErrorDto();
                    }
                    else
                    {
                        // If we have a valid response but no data field, it might be XML content returned directly
                        var responseBytes = Encoding.UTF8.GetBytes(response);
                        rtn = responseBytes.MapToErrorDto();
                    }
                }
                else
                {
                    // A non-200 status returns the envelope as error text, with no document bytes.
                    rtn = result.MapToErrorDto<byte[]>();
                }
            }
            catch (Exception)
            {
                throw;
            }
            return rtn;
        }

        #endregion

        /// <summary>
        /// Used by mergePatient and findPersons before a path segment is added. Null or empty gives
        /// "/", "abc" gives "abc/", and "abc/" is returned unchanged.
        /// </summary>
        public static string EnsureTrailingSlash(string url)
        {
            if (string.IsNullOrEmpty(url))
                return "/";

            if (!url.EndsWith("/"))
                return url + "/";

            return url;
        }

    }
}

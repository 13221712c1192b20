/*
 * Wraps CommonWell REST calls for patients, persons, patient links and documents in XML request
 * envelopes, sends them synchronously through the Norsavia relay and unpacks the relay's XML
 * reply. Each public method builds an endpoint path or takes a full URL, serializes any body to
 * JSON, and hands the endpoint, headers, optional query string and body to NorsaViaRestMessage.
 * CreateNorsaviaRequestXDoc then wraps that content with an action name and a new request id. The
 * reply's status element decides the outcome: in methods that call CheckForNorsaviaError a fail
 * status throws, an expected HTTP code yields the Base64-decoded and deserialized payload, and any
 * other status returns an ErrorDto built from the raw reply XML. The constructors must run in
 * chained order because the certificate load uses the environment set by the private constructor,
 * and the context passed in fixes which relay call SendNorsaviaMessage makes.
 */
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.Util;
using Newtonsoft.Json;
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Xml.Linq;
using FrameworkBO.Util;
using FrameworkBO.WebServices.RestClients.Common.CommonDtos;
using FrameworkBO.WebServices.RestClients.Common.CommonMappers;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonObjects;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonPatientResponseObjects;
using FrameworkBO.WebServices.RestClients.CommonWell.JsonResponseObjects;

namespace FrameworkBO.WebServices.RestClients.CommonWell
{
    /// <summary>
    /// Instances hold one organization id, one environment and one token maker, and every request
    /// reuses them. Fields are assigned only in the constructors and nothing changes them
    /// afterwards.
    /// </summary>
    public class CommonWellRepository
    {
        /// <summary>
        /// Passed as the transmission type to both relay calls, whichever context the instance was
        /// built with.
        /// </summary>
        private const string TransmissionType = "CommonWell";
        /// <summary>
        /// First segment of the action element. Together with the HTTP verb and the environment it
        /// forms values such as COMMONWELL-GET-TEST or COMMONWELL-DELETE-PROD.
        /// </summary>
        private const string CommonWellAction = "COMMONWELL";
        /// <summary>
        /// These are the two environment values chosen from testMode. The same string goes into the
        /// action name and into LoadCertificate, so a test instance pairs the TEST action with the
        /// certificate loaded for TEST.
        /// </summary>
        private const string Test = "TEST";
        private const string Production = "PROD";

        /// <summary>
        /// Organization id copied from orgOid. It is substituted into the org-scoped patient paths,
        /// the orgId query of getMatchingPatients and the subject.id of document searches.
        /// </summary>
        private string _orgId;
        /// <summary>
        /// Token maker built by the public constructors. getAuthorization calls BuildJwtToken on it
        /// for each request.
        /// </summary>
        private WebTokenMaker wtm;
        /// <summary>
        /// Value for the Host header, read once from CommonWellConstants when the instance is
        /// created.
        /// </summary>
        private string host;

        private string environment;

        /// <summary>
        /// Only one of these two contexts is set, depending on which public constructor ran.
        /// SendNorsaviaMessage tests _serverContext for null to choose the relay path, so the
        /// database-context instance depends on it staying null.
        /// </summary>
        private cyviRix.Framework.Context.PRMServerContext _serverContext;
        private IDBContext _dbContext;
        /// <summary>
        /// Created by the private constructor for both variants, but used only on the
        /// server-context path of SendNorsaviaMessage.
        /// </summary>
        private cyviRix.FrameworkBO.Util.NorsaviaClientUtil norsaviaClientUtil;

        /// <summary>
        /// Database-context variant. The chained private constructor runs first, so environment,
        /// _orgId, host and norsaviaClientUtil are already set before this body executes. A null
        /// dbContext throws before any token maker is built.
        /// </summary>
        public CommonWellRepository
            (IDBContext dbContext, bool testMode, string provider, string organizationName, string orgOid, string purpose)
            : this(testMode, orgOid)
        {

            if (dbContext == null)
            {
                throw new Exception("Must have a valid serverContext or dbContext");
            }


            // The token maker receives the same provider, organization, OID and purpose values
            // plus the database context. Building it after the null check means a missing context
            // fails fast.
            wtm = new WebTokenMaker(provider, organizationName, orgOid, purpose, dbContext);
            _dbContext = dbContext;

            if (wtm == null)
            {
                throw new Exception("Token maker was not initialized");
            }

            // Must come after the chained constructor, because environment is set only there. TEST
            // or PROD decides which certificate is loaded. An exception here propagates out of the
            // constructor, so no instance is returned.
            wtm.LoadCertificate(environment);
        }

        /// <summary>
        /// This is the server-context variant. When it is used, _serverContext is non-null, so
        /// SendNorsaviaMessage takes the norsaviaClientUtil path.
        /// </summary>
        public CommonWellRepository(
            PRMServerContext serverContext, bool testMode, string provider, string organizationName, string orgOid, string purpose)
            : this(testMode, orgOid)
        {

            if (serverContext == null)
            {
                throw new Exception("Must have a valid serverContext or dbContext");
            }

            // Same setup as the database variant, except that the token maker is given the server
            // context instead.
            wtm = new WebTokenMaker(provider, organizationName, orgOid, purpose, serverContext);
            _serverContext = serverContext;

            if (wtm == null)
            {
                throw new Exception("Token maker was not initialized");
            }
            // Loaded last, once the token maker exists, with the environment already fixed by the
            // private constructor.
            wtm.LoadCertificate(environment);
        }

        /// <summary>
        /// Shared setup for both public constructors. Being private, it cannot produce an instance
        /// without a token maker and a context. testMode true gives TEST and false gives PROD.
        /// </summary>
        private CommonWellRepository(bool testMode, string orgOid)
        {
            environment = testMode ? Test : Production;

            _orgId = orgOid;
            host = CommonWellConstants.Host;
            norsaviaClientUtil = new NorsaviaClientUtil();
        }


        /// <summary>
        /// Builds the Authorization header value by putting the Bearer prefix and a space in front
        /// of the token. GetHeaders calls it once per request, so BuildJwtToken runs for every call
        /// made through this class.
        /// </summary>
        private string getAuthorization()
        {
            return "Bearer " + wtm.BuildJwtToken();
        }

        /// <summary>
        /// Sends the request text synchronously and returns the relay reply as an XML string, which
        /// each caller parses. The server-context instance goes through norsaviaClientUtil, and the
        /// database-context instance goes through NorsaviaUtil with _dbContext.
        /// </summary>
        private string SendNorsaviaMessage(string request)
        {
            return (_serverContext != null) ?
                this.norsaviaClientUtil.SendSyncNorsaviaMessage(_serverContext, TransmissionType, request)
                : NorsaviaUtil.CallNorsaviaSync(_dbContext, TransmissionType, request);
        }


        /// <summary>
        /// Builds a new collection on every call, so the Authorization value is produced per
        /// request rather than stored on the instance.
        /// </summary>
        private NameValueCollection GetHeaders()
        {
            return new NameValueCollection
            {
                { "Host", host },
                { "Authorization", getAuthorization() }
            };
        }

        /// <summary>
        /// Only the exact string fail throws. Any HTTP status, including error codes such as 404 or
        /// 500, passes through to the caller's own status checks.
        /// </summary>
        private void CheckForNorsaviaError(string statusCode)
        {
            if (statusCode == "fail") { throw new Exception("Norsavia error"); }
        }

        /// <summary>
        /// Wraps the REST content in a request root holding an action, a RequestId and the content
        /// element, in that order. Example: method PUT in test mode gives action
        /// COMMONWELL-PUT-TEST.
        /// </summary>
        private XDocument CreateNorsaviaRequestXDoc(string method, XElement content)
        {
            XDocument doc = XDocument.Parse("<request/>");
            // Guid.NewGuid runs on every call, so two identical calls still send different
            // RequestId values.
            doc.Root.Add(new XElement("action", string.Format("{0}-{1}-{2}", CommonWellAction, method, environment)),
                new XElement("RequestId", Guid.NewGuid().ToString()),
                content);

            return doc;
        }

        #region Patient

        /// <summary>
        /// Reads one patient of this organization by id; for example, id 42 gives
        /// /v1/org/{_orgId}/patient/42. Only status 200 with a body that deserializes to a non-null
        /// object counts as success. Other statuses fall through to the error DTO carrying the
        /// whole reply XML, as does a 200 whose body deserializes to null.
        /// </summary>
        public ErrorDto<PatientResponse> getPatientWithID(string id)
        {
            string endpoint = string.Format("/v1/org/{0}/patient/{1}", _orgId, id);
            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());

            // The reply is XML with status and Base64-encoded contents under response. A reply
            // that is not well-formed XML makes XDocument.Parse throw before any status is read.
            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            // Runs before the status-specific branches, so a fail status throws instead of
            // reaching the error DTO at the end.
            CheckForNorsaviaError(status);
            // Contents are decoded before the status is compared, so the decode also runs on
            // replies that end as failures.
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));

            if (status == "200")
            {
                PatientResponse msgObj = JsonConvert.DeserializeObject<PatientResponse>(contents);
                if (msgObj != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PatientResponse>(retVal);
        }

        /// <summary>
        /// Same flow as getPatientWithID, but the caller supplies the endpoint. It is used exactly
        /// as given, with no organization prefix added.
        /// </summary>
        public ErrorDto<PatientResponse> getPatient(string url)
        {
            string endpoint = url;
            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));

            if (status == "200")
            {
                PatientResponse msgObj = JsonConvert.DeserializeObject<PatientResponse>(contents);
                if (msgObj != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PatientResponse>(retVal);
        }

        /// <summary>
        /// Searches this organization's patients by last name, date of birth, zip and first name.
        /// The values travel as query parameters passed to NorsaViaRestMessage rather than inside
        /// the path.
        /// </summary>
        public ErrorDto<PatientResponse[]> findPatients(string lname, string dob, string zip, string fname)
        {
            string endpoint = string.Format("/v1/org/{0}/patient", _orgId);

            // ParseQueryString on an empty string yields an empty collection, which is filled
            // below and passed on as the query.
            NameValueCollection qs = HttpUtility.ParseQueryString(string.Empty);
            qs["lname"] = lname;
            qs["dob"] = dob;
            qs["zip"] = zip;
            qs["fname"] = fname;

            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), qs));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));

            if (status == "200")
            {
                // A search reply wraps its list in _embedded.patient. If the object, _embedded or
                // patient is null, the result counts as a failure. A 200 reply that omits
                // _embedded therefore returns the error DTO rather than an empty array.
                BaseResponse<EmbeddedPatient> msgObj = JsonConvert.DeserializeObject<BaseResponse<EmbeddedPatient>>(contents);
                if (msgObj != null && msgObj._embedded != null && msgObj._embedded.patient != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj._embedded.patient);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PatientResponse[]>(retVal);
        }

        /// <summary>
        /// Creates a patient under this organization by POSTing the serialized Patient. Success is
        /// status 201 only, so a 200 reply is treated as a failure here.
        /// </summary>
        public ErrorDto<PatientResponse> addPatient(Patient patient)
        {
            string endpoint = string.Format("/v1/org/{0}/patient", _orgId);

            string jsonString = JsonConvert.SerializeObject(patient);

            XDocument doc = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), null, jsonString));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "201")
            {
                PatientResponse msgObj = JsonConvert.DeserializeObject<PatientResponse>(contents);
                if (msgObj != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PatientResponse>(retVal);
        }

        /// <summary>
        /// Updates a patient with POST. When url is null or empty, the path is built from _orgId
        /// and patientId; otherwise url is used as the endpoint and patientId is ignored. Unlike
        /// addPatient, success is 200.
        /// </summary>
        public ErrorDto<PatientResponse> updatePatient(Patient patient, string patientId, string url = "")
        {
            string endpoint = string.IsNullOrEmpty(url) ? string.Format("/v1/org/{0}/patient/{1}", _orgId, patientId) : url;

            string jsonString = JsonConvert.SerializeObject(patient);

            XDocument doc = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), null, jsonString));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                PatientResponse msgObj = JsonConvert.DeserializeObject<PatientResponse>(contents);
                if (msgObj != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PatientResponse>(retVal);
        }

        /// <summary>
        /// This method does not call CheckForNorsaviaError, so a relay "fail" returns false with
        /// the XML as the error text instead of throwing.
        /// </summary>
        public ErrorDto<bool> deletePatient(string url)
        {
            // The url is the complete endpoint and nothing is prefixed to it.
            string endpoint = url;

            XDocument doc = CreateNorsaviaRequestXDoc("DELETE", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));
            string retVal = SendNorsaviaMessage(doc.ToString());
            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            // Only 204 counts as deleted. The contents element is never read in this method.
            if (status == "204")
            {
                return ErrorDtoMapper.MapToErrorDto(true);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto(false, retVal);
        }

        /// <summary>
        /// The endpoint is nonSurvivingPatientUrl with merge appended directly, so the URL needs a
        /// trailing slash: .../patient/7/ becomes .../patient/7/merge, while .../patient/7 would
        /// become .../patient/7merge. The body is a link of type replace that points at the
        /// surviving patient.
        /// </summary>
        public ErrorDto<bool> mergePatient(string nonSurvivingPatientUrl, string survivingPatientUrl)
        {
            string endpoint = string.Format("{0}merge", nonSurvivingPatientUrl);
            var msg = new LinkMerge
            {
                link = new Link
                {
                    other = new Reference { reference = survivingPatientUrl },
                    type = "replace"
                }
            };

            string jsonString = JsonConvert.SerializeObject(msg);

            // Like delete, merge skips CheckForNorsaviaError, so relay failures come back as
            // false rather than as exceptions.
            XDocument doc = CreateNorsaviaRequestXDoc("PUT", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), null, jsonString));

            string retVal = SendNorsaviaMessage(doc.ToString());
            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            // Success requires 204. Any other status returns false with the reply XML as error
            // text.
            if (status == "204")
            {
                return ErrorDtoMapper.MapToErrorDto(true);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto(false, retVal);
        }

        /// <summary>
        /// Appends /networkLink to patientUrl, so unlike mergePatient and findPersons the URL
        /// should not end in a slash. The links are read from _embedded.networkLink, and a null at
        /// any level counts as a failure.
        /// </summary>
        public ErrorDto<LinkChange[]> getPatientNetworkLinks(string patientUrl)
        {
            string endpoint = string.Format("{0}/networkLink", patientUrl);

            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));

            if (status == "200")
            {
                BaseResponse<EmbeddedNetworkLink> msgObj = JsonConvert.DeserializeObject<BaseResponse<EmbeddedNetworkLink>>(contents);
                if (msgObj != null && msgObj._embedded != null && msgObj._embedded.networkLink != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj._embedded.networkLink);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<LinkChange[]>(retVal);
        }

        /// <summary>
        /// The request is a POST with no body, and the contents element is never read. The result
        /// is 1 on status 200, 0 on 412 and -1 on any other status; a fail status throws before
        /// these checks.
        /// </summary>
        public ErrorDto<int> upgradePatientNetworkLink(string url)
        {
            string endpoint = url;

            XDocument doc = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());
            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            if (status == "200")
            {
                // 1 is the only result returned without the reply XML attached.
                return ErrorDtoMapper.MapToErrorDto(1);
            }

            if (status == "412") //Could not achieve upgrade even when forming a network link
            {
                return ErrorDtoMapper.MapToErrorDto(0, retVal);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto(-1, retVal);
        }

        /// <summary>
        /// Same three-way result as upgradePatientNetworkLink: 1 on 200, 0 on 412 and -1 otherwise.
        /// The 0 and -1 results both carry the reply XML.
        /// </summary>
        public ErrorDto<int> downgradePatientNetworkLink(string url)
        {
            string endpoint = url;

            XDocument doc = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());
            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            if (status == "200")
            {
                return ErrorDtoMapper.MapToErrorDto(1);
            }

            if (status == "412") //Could not achieve downgrade, attempted to form a partial link
            {
                return ErrorDtoMapper.MapToErrorDto(0, retVal);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto(-1, retVal);
        }
        #endregion Patient

        #region Person
        /// <summary>
        /// Appends person directly to patientUrl, so .../patient/7/ becomes .../patient/7/person.
        /// Persons come back in _embedded.person, and a null at any level counts as a failure.
        /// </summary>
        public ErrorDto<PersonResponse[]> findPersons(string patientUrl)
        {
            string endpoint = string.Format("{0}person", patientUrl);

            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                BaseResponse<EmbeddedPerson> msgObj = JsonConvert.DeserializeObject<BaseResponse<EmbeddedPerson>>(contents);
                if (msgObj != null && msgObj._embedded != null && msgObj._embedded.person != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj._embedded.person);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PersonResponse[]>(retVal);
        }

        /// <summary>
        /// Posts to the fixed /v1/person path, which is not scoped by _orgId.
        /// </summary>
        public ErrorDto<PersonResponse> addNewPerson(Person person)
        {
            string endpoint = "/v1/person";

            string jsonString = JsonConvert.SerializeObject(person);

            XDocument doc = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), null, jsonString));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));

            // A 201 whose body deserializes to null skips the 409 branch and falls to the final
            // return with the reply XML.
            if (status == "201") // person was added
            {
                PersonResponse msgObj = JsonConvert.DeserializeObject<PersonResponse>(contents);
                if (msgObj != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj);
                }
            }
            else if (status == "409") // patient failed enrollment in cw
            {
                // A 409 returns an error DTO with empty error text. Callers therefore get no reply
                // XML for this case, unlike the final fallback.
                return ErrorDtoMapper.MapToErrorDto<PersonResponse>(string.Empty);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PersonResponse>(retVal);
        }

        /// <summary>
        /// Reads the patient links at the given URL. The array is taken from _embedded.patientLink,
        /// and a null at any level counts as a failure.
        /// </summary>
        public ErrorDto<PatientLinkChange[]> getPatientLink(string url)
        {
            string endpoint = url;

            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                BaseResponse<EmbeddedPatientLinkChange> msgObj = JsonConvert.DeserializeObject<BaseResponse<EmbeddedPatientLinkChange>>(contents);
                if (msgObj != null && msgObj._embedded != null && msgObj._embedded.patientLink != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj._embedded.patientLink);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PatientLinkChange[]>(retVal);
        }

        /// <summary>
        /// Posts a PatientLink body to personUrl/patientLink, so personUrl should not end in a
        /// slash. identifier defaults to null and is passed through unchanged. Success is status
        /// 201.
        /// </summary>
        public ErrorDto<PatientLinkChange> addPatientLinkToPerson(string patientUrl, string personUrl, Identifier identifier = null)
        {
            string endpoint = string.Format("{0}/patientLink", personUrl);
            var msg = new PatientLink
            {
                patient = patientUrl,
                identifier = identifier
            };
            string jsonString = JsonConvert.SerializeObject(msg);


            XDocument doc = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), null, jsonString));

            string retVal = SendNorsaviaMessage(doc.ToString());
            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "201") // patient was added to the link
            {
                PatientLinkChange msgObj = JsonConvert.DeserializeObject<PatientLinkChange>(contents);
                if (msgObj != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PatientLinkChange>(retVal);
        }

        /// <summary>
        /// Targets personUrl/patientLink/linkId; for example, linkId 3 gives .../patientLink/3. It
        /// sends the same body shape as addPatientLinkToPerson, also by POST, but success here is
        /// status 200.
        /// </summary>
        public ErrorDto<PatientLinkChange> updatePatientLink(string patientUrl, string personUrl, int linkId, Identifier identifier = null)
        {
            string endpoint = string.Format("{0}/patientLink/{1}", personUrl, linkId);
            var msg = new PatientLink
            {
                patient = patientUrl,
                identifier = identifier
            };
            string jsonString = JsonConvert.SerializeObject(msg);

            XDocument doc = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), null, jsonString));

            string retVal = SendNorsaviaMessage(doc.ToString());
            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200") // patient link was updated
            {
                PatientLinkChange msgObj = JsonConvert.DeserializeObject<PatientLinkChange>(contents);
                if (msgObj != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PatientLinkChange>(retVal);
        }

        /// <summary>
        /// Like the other delete-style calls, this skips CheckForNorsaviaError and signals any
        /// non-204 as false.
        /// </summary>
        public ErrorDto<bool> resetPatientLink(string personUrl, string patientId)
        {
            // Strips a trailing slash only when it is the first slash in patientId: 12/ becomes
            // 12, while a/12/ is left alone because IndexOf finds the earlier slash. An empty id
            // has no slash and passes through, and a null id throws here.
            int splitIndex = patientId.IndexOf('/');
            if(splitIndex !=-1 && splitIndex == patientId.Length-1)
            {
                // last element is the '/'
                patientId = patientId.Substring(0, splitIndex);
            }

            // The id then forms personUrl/patientLink/{id}/reset, which is sent as a PUT with no
            // body.
            string endpoint = string.Format("{0}/patientLink/{1}/reset", personUrl, patientId);

            XDocument doc = CreateNorsaviaRequestXDoc("PUT", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());
            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            if (status == "204") // patient link was updated
            {
                return ErrorDtoMapper.MapToErrorDto(true);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto(false, retVal);
        }

        /// <summary>
        /// linkId is a string here, unlike the int in updatePatientLink, and goes into the path
        /// unchanged. There is no CheckForNorsaviaError, so only 204 gives true and everything else
        /// gives false.
        /// </summary>
        public ErrorDto<bool> deletePatientLink(string personUrl, string linkId)
        {
            string endpoint = string.Format("{0}/patientLink/{1}", personUrl, linkId);

            XDocument doc = CreateNorsaviaRequestXDoc("DELETE", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));
            string retVal = string.Empty;
            retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            if (status == "204")
            {
                return ErrorDtoMapper.MapToErrorDto(true);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto(false, retVal);
        }

        /// <summary>
        /// Reads a single person from the URL as given. Status 200 with a non-null object is the
        /// only success.
        /// </summary>
        public ErrorDto<PersonResponse> getPerson(string personUrl)
        {
            string endpoint = personUrl;

            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                PersonResponse msgObj = JsonConvert.DeserializeObject<PersonResponse>(contents);
                if (msgObj != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PersonResponse>(retVal);
        }

        /// <summary>
        /// Looks up persons on /v1/person by the key and system query parameters. String.Format
        /// with no arguments returns the path text unchanged.
        /// </summary>
        public ErrorDto<PersonResponse[]> getPersons(string key, string system)
        {
            NameValueCollection qs = HttpUtility.ParseQueryString(string.Empty);
            qs["key"] = key;
            qs["system"] = system;

            string endpoint = string.Format("/v1/person");

            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), qs));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                BaseResponse<EmbeddedPerson> msgObj = JsonConvert.DeserializeObject<BaseResponse<EmbeddedPerson>>(contents);
                // Same shape as findPersons: a null anywhere in the _embedded chain is reported as
                // a failure, even on status 200.
                if (msgObj != null && msgObj._embedded != null && msgObj._embedded.person != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj._embedded.person);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PersonResponse[]>(retVal);
        }

        /// <summary>
        /// Asks for patients that match a person, passing this organization's id as the orgId query
        /// parameter. Results are read from _embedded.patient, as in findPatients.
        /// </summary>
        public ErrorDto<PatientResponse[]> getMatchingPatients(string personUrl)
        {
            NameValueCollection qs = HttpUtility.ParseQueryString(string.Empty);
            qs["orgId"] = _orgId;

            string endpoint = string.Format("{0}/patientMatch", personUrl);

            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), qs));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                BaseResponse<EmbeddedPatient> msgObj = JsonConvert.DeserializeObject<BaseResponse<EmbeddedPatient>>(contents);
                if (msgObj != null && msgObj._embedded != null && msgObj._embedded.patient != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj._embedded.patient);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PatientResponse[]>(retVal);
        }

        /// <summary>
        /// Sends a PUT with no body to the given URL, and 204 is the only success. As in the delete
        /// calls, there is no fail check, so a fail status returns false with the reply XML.
        /// </summary>
        public ErrorDto<bool> downgradePatientMatch(string patientDowngradeUrl)
        {
            string endpoint = patientDowngradeUrl;
            XDocument doc = CreateNorsaviaRequestXDoc("PUT", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            if (status == "204")
            {
                return ErrorDtoMapper.MapToErrorDto(true);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto(false, retVal);
        }

        /// <summary>
        /// POSTs the serialized Person to personUrl and expects 200. Any other status, or a null
        /// deserialization, returns the reply XML.
        /// </summary>
        public ErrorDto<PersonResponse> updatePerson(Person person, string personUrl)
        {
            string endpoint = personUrl;

            string jsonString = JsonConvert.SerializeObject(person);

            XDocument doc = CreateNorsaviaRequestXDoc("POST", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), null, jsonString));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                PersonResponse msgObj = JsonConvert.DeserializeObject<PersonResponse>(contents);
                if (msgObj != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PersonResponse>(retVal);
        }

        /// <summary>
        /// Builds /v1/person/{personId} itself, so it takes a bare id rather than the full URL that
        /// getPerson and updatePerson take.
        /// </summary>
        public ErrorDto<bool> deletePerson(string personId)
        {
            string endpoint = string.Format("/v1/person/{0}", personId);

            XDocument doc = CreateNorsaviaRequestXDoc("DELETE", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            if (status == "204")
            {
                return ErrorDtoMapper.MapToErrorDto(true);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto(false, retVal);
        }

        /// <summary>
        /// Sends a PUT with no body to personUrl/unenroll. A 200 reply carries the person, which is
        /// deserialized and returned.
        /// </summary>
        public ErrorDto<PersonResponse> unenrollPerson(string personUrl)
        {
            string endpoint = string.Format("{0}/unenroll", personUrl);

            XDocument doc = CreateNorsaviaRequestXDoc("PUT", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                PersonResponse msgObj = JsonConvert.DeserializeObject<PersonResponse>(contents);
                if (msgObj != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<PersonResponse>(retVal);
        }
        #endregion Person

        #region Documents

        /// <summary>
        /// Searches current document references for one subject on the v2 endpoint. It returns the
        /// decoded JSON text without deserializing it, leaving parsing to the caller.
        /// </summary>
        public ErrorDto<string> findDocumentsAsString(string identifier)
        {
            NameValueCollection qs = HttpUtility.ParseQueryString(string.Empty);
            // The subject id joins the organization id and identifier: org 1.2.3 with identifier
            // 55 gives urn:oid:1.2.3|55. Only documents whose status is current are requested.
            qs["subject.id"] = "urn:oid:" + _orgId+"|"+identifier;
            qs["status"] = "current";

            string endpoint = string.Format("/v2/DocumentReference");

            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), qs));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                // Any 200 succeeds here, even with an empty body, because nothing is deserialized.
                return ErrorDtoMapper.MapToErrorDto(obj: contents);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto(obj: string.Empty, errorText: retVal);
        }

        /// <summary>
        /// Sends the same query as findDocumentsAsString, but deserializes the bundle and returns
        /// its entry array. A bundle without entry counts as a failure.
        /// </summary>
        public ErrorDto<DocumentInfo[]> findDocuments(string identifier)
        {
            NameValueCollection qs = HttpUtility.ParseQueryString(string.Empty);
            qs["subject.id"] = "urn:oid:" + _orgId + "|" + identifier;
            qs["status"] = "current";

            string endpoint = string.Format("/v2/DocumentReference");

            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders(), qs));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            string contents = Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                DocumentBundle msgObj = JsonConvert.DeserializeObject<DocumentBundle>(contents);
                if (msgObj != null && msgObj.entry != null)
                {
                    return ErrorDtoMapper.MapToErrorDto(msgObj.entry);
                }
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<DocumentInfo[]>(retVal);
        }

        /// <summary>
        /// Fetches a document from a full endpoint supplied by the caller and returns its content
        /// as bytes.
        /// </summary>
        public ErrorDto<byte[]> retrieveDocument(string endpoint)
        {
            XDocument doc = CreateNorsaviaRequestXDoc("GET", NorsaViaRestMessage.CreateContentsMessage(endpoint, GetHeaders()));

            string retVal = SendNorsaviaMessage(doc.ToString());

            XDocument responseDoc = XDocument.Parse(retVal);
            string status = XUtil.GetElementValue<string>(responseDoc, "//response/status");
            CheckForNorsaviaError(status);
            // Decoded straight to bytes with Convert.FromBase64String rather than through
            // Base64Tools, so the document stays binary. This runs before the status check, so
            // contents that are not valid Base64 throw FormatException even on a non-200 reply.
            byte[] contents = Convert.FromBase64String(XUtil.GetElementValue<string>(responseDoc, "//response/contents"));
            if (status == "200")
            {
                // Status 200 is the only success. Any other status returns the reply XML, and the
                // decoded bytes are discarded.
                return ErrorDtoMapper.MapToErrorDto(contents);
            }

            //return failure if the message object cannot be deserialized from norsavia
            return ErrorDtoMapper.MapToErrorDto<byte[]>(retVal);
        }


        #endregion
    }
}

/*
 * Builds vaccine requests from patient, visit, provider and immunization history records, and
 * passes them to a ConnectiveRxRepository for the vaccine response. Each static entry point reads
 * the partner's AdditionalOutboundXML through GetCRXService to pick test or production URLs. It
 * then builds the header, practitioner, patient, immunizations and fixed search fields on a worker
 * thread. A request goes out only when a practitioner can be resolved. The post-administered
 * variant uses a different header application id, keeps only immunizations administered from today
 * on, discards the response and logs failures instead of raising them.
 */
using FrameworkBO.WebServices.RestClients.ConnectiveRx;
using FrameworkBO.WebServices.RestClients.ConnectiveRx.DTO;
using cyviRix.Framework.Types;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;

namespace cyviRix.FrameworkBO.WebServices
{
    public class ConnectiveRxService
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ConnectiveRxService));
        /// <summary>
        /// Set once in the constructor. The static entry points build a fresh service per call
        /// through GetCRXService, so no repository state is carried from one call to the next.
        /// </summary>
        ConnectiveRxRepository connectiveRxRepository;
        public ConnectiveRxService(string _norsaviaurl, string _baseurl, string licenseKey, string partnerId, string environment)
        {
            // Argument order differs from this constructor's parameters: the base URL comes before
            // the Norsavia URL.
            connectiveRxRepository = new ConnectiveRxRepository(_baseurl, _norsaviaurl, environment);


        }


        /// <summary>
        /// Returns the repository's GetVaccineResponse result unchanged. The initial empty string
        /// is always overwritten, so any empty result comes from the repository itself.
        /// </summary>
        public string CreateNorsaviaRequest(eCareRequest requestDTO)
        {
            string vaccineResponse = "";
            vaccineResponse = connectiveRxRepository.GetVaccineResponse(requestDTO);
            return vaccineResponse;
        }

        /// <summary>
        /// Returns an empty string when no practitioner resolves, for example when visit is null
        /// and patient.Provider is null. The patient must be non-null because CreatePatient and
        /// CreateImmunizations dereference it. Exceptions raised inside the task reach the awaiting
        /// caller.
        /// </summary>
        public static async Task<string> GetVaccineRecommendations(ObjectContext context, ListIntegrationPartner lis, Visit visit, Patient patient)
        {
            string vaccineResponse = "";
            // Moves the synchronous XML parsing, database query and repository call off the
            // caller's thread. vaccineResponse is read only after the awaited task finishes, so
            // the value assigned inside the lambda is the one returned.
            await Task.Run(() =>
            {
                ConnectiveRxService connectiveRxService = GetCRXService(lis);
                HeaderDTO header = connectiveRxService.CreateHeader(lis.AdditionalOutboundXML, false);
                PractitionerDTO practitioner = null;
                if (visit != null)
                {
                    // A visit takes priority over the patient's own provider, and within a visit
                    // the rendering provider wins over the visit provider. CreatePractitioner
                    // dereferences its argument, so the chosen provider must be non-null.
                    practitioner = connectiveRxService.CreatePractitioner(visit.RenderingProvider != null ? visit.RenderingProvider : visit.Provider);
                }
                else if (patient.Provider != null)
                {
                    practitioner = connectiveRxService.CreatePractitioner(patient.Provider);
                }
                ConnectiveRxPatientDTO crxPatient = connectiveRxService.CreatePatient(patient);
                List<immunization> immunizations = connectiveRxService.CreateImmunizations(context, patient, false);
                SearchFieldsDTO searchfields = connectiveRxService.CreateSearchFields();
                // When this check fails, nothing is sent, although the header, patient,
                // immunization query and search fields have already been built.
                if (practitioner != null)
                {
                    eCareRequest dtoRequestObj = new eCareRequest
                    {
                        header = header,
                        searchFields = searchfields,
                        practitioner = practitioner,
                        patient = crxPatient,
                        immunizations = immunizations
                    };
                    vaccineResponse = connectiveRxService.CreateNorsaviaRequest(dtoRequestObj);
                }
            });
            return vaccineResponse;
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it or see when it completes. The
        /// try/catch is therefore the only place its failures are observed. The repository response
        /// is ignored.
        /// </summary>
        public static async void SendPostAdministeredRequest(ObjectContext context, ListIntegrationPartner lis, Visit visit, Patient patient)
        {
            try
            {
            await Task.Run(() =>
            {
                ConnectiveRxService connectiveRxService = GetCRXService(lis);
                HeaderDTO header = connectiveRxService.CreateHeader(lis.AdditionalOutboundXML, true);
                PractitionerDTO practitioner = null;
                if (visit != null)
                {
                    practitioner = connectiveRxService.CreatePractitioner(visit.RenderingProvider != null ? visit.RenderingProvider : visit.Provider);
                }
                else if (patient.Provider != null)
                {
                    practitioner = connectiveRxService.CreatePractitioner(patient.Provider);
                }
                ConnectiveRxPatientDTO crxPatient = connectiveRxService.CreatePatient(patient);
                List<immunization> immunizations = connectiveRxService.CreateImmunizations(context, patient, true);
                SearchFieldsDTO searchfields = connectiveRxService.CreateSearchFields();
                if (practitioner != null)
                {
                    eCareRequest dtoRequestObj = new eCareRequest
                    {
                        header = header,
                        searchFields = searchfields,
                        practitioner = practitioner,
                        patient = crxPatient,
                        immunizations = immunizations
                    };
                    // The return value is dropped; this path only reports administered
                    // immunizations.
                    connectiveRxService.CreateNorsaviaRequest(dtoRequestObj);
                }
            });
            }
            catch (Exception ex)
            {
                // Any exception from XML parsing, the immunization query or the repository call
                // ends here, and the method returns normally.
                log.Error("ConnectiveRx post-administered request failed.", ex);
            }
        }

        /// <summary>
        /// Reads attributes from the root element of the partner XML. TestMode picks
        /// norsaviaTestBaseUrl and testBaseUrl with environment "Test"; otherwise it picks
        /// norsaviaProdBaseUrl and baseUrl with "Prod". A missing attribute produces a null URL
        /// that is passed on to the constructor. Malformed XML makes LoadXml throw XmlException.
        /// </summary>
        public static ConnectiveRxService GetCRXService(ListIntegrationPartner lis)
        {
            XmlDocument messageOptionXml = new XmlDocument();
            messageOptionXml.LoadXml(lis.AdditionalOutboundXML);
            string restBaseUrl = "";
            string norsaviaBaseUrl = "";
            var licenseKey = GetMessageOptionValue(messageOptionXml, "licenseKey");
            var partnerId = GetMessageOptionValue(messageOptionXml, "partnerId");
            string environment = "";
            if (lis.TestMode)
            {
                environment = "Test";
                norsaviaBaseUrl = GetMessageOptionValue(messageOptionXml, "norsaviaTestBaseUrl");                
                restBaseUrl = GetMessageOptionValue(messageOptionXml, "testBaseUrl");
            }
            else
            {
                environment = "Prod";
                norsaviaBaseUrl = GetMessageOptionValue(messageOptionXml, "norsaviaProdBaseUrl");
                restBaseUrl = GetMessageOptionValue(messageOptionXml, "baseUrl");
            }

            return new ConnectiveRxService(norsaviaBaseUrl, restBaseUrl, licenseKey, partnerId, environment);
        }

        /// <summary>
        /// Person must be non-null. Street, city, state and zip are all null when Address1 is
        /// missing, and the phone is null when Phone1 is missing.
        /// </summary>
        public PractitionerDTO CreatePractitioner(Provider provider)
        {
            PractitionerDTO docInfo = new PractitionerDTO();
            docInfo.practitionerid = provider.ExternalID;
            docInfo.firstName = provider.Person.FirstName;
            docInfo.lastName = provider.Person.LastName;
            docInfo.email = provider.Person.Email1;
            docInfo.street1 = provider.Person.Address1 != null ? provider.Person.Address1.Address1 : null;
            docInfo.street2 = provider.Person.Address1 != null ? provider.Person.Address1.Address2 : null;
            docInfo.city = provider.Person.Address1 != null ? provider.Person.Address1.City : null;
            docInfo.state = provider.Person.Address1 != null ? provider.Person.Address1.State : null;
            docInfo.zipCode = provider.Person.Address1 != null ? provider.Person.Address1.Zip : null;
            docInfo.phone =  provider.Person.Phone1?.PhoneNumber;
            docInfo.npi = provider.NPI;
            docInfo.dea = provider.DEA;
            return docInfo;
        }

        public ConnectiveRxPatientDTO CreatePatient(Patient p)
        {
            ConnectiveRxPatientDTO patient = new ConnectiveRxPatientDTO();
            patient.age = p.Age;
            // Null when the person has no gender set.
            patient.gender = p.Person.Gender?.ANSICode; 
            // ToShortDateString follows the current thread culture's short date pattern, so the
            // text sent depends on the server's culture settings.
            patient.dob = p.Person.Birthdate.ToShortDateString();
            return patient;
        }

        /// <summary>
        /// Parses the same XML again, independently of GetCRXService, so the header always carries
        /// the licenseKey and partnerId attributes of the XML passed in. Only the applicationId
        /// literal depends on postAdministered; institutionId is the same for every request.
        /// </summary>
        public HeaderDTO CreateHeader(string additionalOutboundXML, bool postAdministered)
        {
            HeaderDTO header = new HeaderDTO();
            XmlDocument messageOptionXml = new XmlDocument();
            messageOptionXml.LoadXml(additionalOutboundXML);
            var licenseKey = GetMessageOptionValue(messageOptionXml, "licenseKey");
            var partnerId = GetMessageOptionValue(messageOptionXml, "partnerId");

            header.partnerId = partnerId;
            header.licenseKey = licenseKey;
            if (postAdministered)
            {
                header.applicationId = "POST_ADMINISTERED_APPLICATION_ID";
            }
            else
            {
                header.applicationId = "RECOMMENDATION_APPLICATION_ID";
            }
            header.institutionId = "999999999";
            return header;
        }

        /// <summary>
        /// Every request gets these same search values, whatever the patient or practitioner.
        /// </summary>
        public SearchFieldsDTO CreateSearchFields()
        {
            SearchFieldsDTO searchfields = new SearchFieldsDTO
            {
                searchtype = "NDC",
                searchterm = "11111111111",
                searchcontentTypes = "ALL",
                searchformat = "HX"
            };
            return searchfields;
        }

        /// <summary>
        /// Both branches exclude refused and deleted records by matching those flags against "0".
        /// The post-administered branch also requires AdministeredDateTime to be at or after local
        /// midnight today, so a record administered yesterday is left out there but included for
        /// recommendations.
        /// </summary>
        public List<immunization> CreateImmunizations(ObjectContext context, Patient patient, bool postAdministered)
        {
            List<immunization> immunizations = new List<immunization>();
            IEntityObjectList<ImmunizationHistory> immunizationhistories = null;
            if (postAdministered)
            {
                immunizationhistories = new ImmunizationHistoryFactory(context)
                    .Find("PatientUid = {0} AND PatientRefused = {1} AND IsDelete = {2} AND AdministeredDateTime >= {3}",
                        patient.PersonUid, "0", "0", DateTime.Now.Date);
            }
            else
            {
                immunizationhistories = new ImmunizationHistoryFactory(context)
                    .Find("PatientUid = {0} AND PatientRefused = {1} AND IsDelete = {2}",
                        patient.PersonUid, "0", "0");
            }
            // Records that pass the query are still dropped here if they lack an administered date
            // or a CVX code name. The result can therefore be empty even when the query returns
            // rows.
            foreach (ImmunizationHistory immunizationhistory in immunizationhistories)
            {
                if (immunizationhistory.AdministeredDateTime != null)
                {
                    // The null-conditional chain skips a record without raising an error when its
                    // vaccine type, CVX code or code name is missing.
                    if (immunizationhistory.TypeofVaccine?.CVXCode?.Name != null)
                    {
                        immunizations.Add(new immunization()
                        {
                            value = immunizationhistory.TypeofVaccine.CVXCode.Name,
                            date = immunizationhistory.AdministeredDateTime.ToShortDateString()

                        });
                    }
                }
            }
            return immunizations;
        }


        private static string GetMessageOptionValue(XmlNode xMapping, string optionName)
        {
            XmlNode mapOptionsNode = xMapping;
            // Uses the root element of the document as the option element, so a leading XML
            // declaration or comment is skipped. Absent attributes come back as null, not as an
            // empty string.
            if (mapOptionsNode.NodeType == XmlNodeType.Document)
                mapOptionsNode = ((XmlDocument)mapOptionsNode).DocumentElement;
            // Attribute lookup uses the exact option name, and XML names are case-sensitive. For
            // example, "LicenseKey" would not match "licenseKey" and would return null.
            if (mapOptionsNode.Attributes != null && mapOptionsNode.Attributes[optionName] != null)
                return mapOptionsNode.Attributes[optionName].Value;
            return null;
        }
    }
}

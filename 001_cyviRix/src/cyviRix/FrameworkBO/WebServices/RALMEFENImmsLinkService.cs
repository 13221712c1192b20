/*
 * Fetches a patient's immunization history and forecast from a remote registry and adds local
 * lookup values to the reply. The constructor reads credentials, URLs, the environment and the
 * matching service site's facility from the integration partner's outbound XML, then builds one
 * repository that every later request on the instance reuses. GetImmzHistory fills a request from
 * the person's record, sends it through CreateNorsaviaRequest and records a usage metric. It then
 * maps each returned vaccination's codes to local Guids and joins each forecast's recommended
 * vaccines and dates into display values. The four private lookup helpers share one rule: they
 * match ExternalID or Name among active rows, and otherwise return Guid.Empty.
 */
using cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink;
using cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO;
using cyviRix.Prm.BusinessObject;
using log4net;
using System;
using System.Xml;

using Neo.Core;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Neo.Database;
using System.Data;
using Neo.Framework;
using Address = cyviRix.FrameworkBO.WebServices.RestClients.RALMEFENImmsLink.DTO.Address;


namespace cyviRix.FrameworkBO.WebServices
{
    public class RALMEFENImmsLinkService
    {
        /// <summary>
        /// Created once in the constructor with the base URL, the Norsavia URL and the environment;
        /// every request made through this instance goes through it.
        /// </summary>
        RALMEFENImmsLinkServiceRepository RALMEFENImmsLinkRepository;
        protected ILog appServerLogger;
        /// <summary>
        /// Set only by the constructor and read by GetImmzHistory. The facility fields stay null
        /// when no ServiceSite matches, and any option missing from the root element is null as
        /// well.
        /// </summary>
        private string _licenseKey, _password, _subscriberID, _environment, _baseurl, _facilityID, _facilityName;
        
        /// <summary>
        /// The integration partner's AdditionalOutboundXML must be well-formed, or LoadXml throws
        /// before any field is set. The visit's service site is used when there is a visit;
        /// otherwise the patient's is used.
        /// </summary>
        public RALMEFENImmsLinkService(ListIntegrationPartner lip, Visit _visit, Patient _patient)
        {
            XmlDocument additionalOutboundXML = new XmlDocument();

            additionalOutboundXML.LoadXml(lip.AdditionalOutboundXML);
            // Only passed to the repository; TestMode picks "NorsaviaTestUrl" or
            // "NorsaviaProductionUrl".
            string _norsaviaurl = "";

            // These options are attributes on the XML root element, which GetMessageOptionValue
            // reads.
            _baseurl = RALMEFENImmsLinkService.GetMessageOptionValue(additionalOutboundXML, "RALMEFENImmslinkUrl");

            _licenseKey = RALMEFENImmsLinkService.GetMessageOptionValue(additionalOutboundXML, "LicenseKey");
            _password = RALMEFENImmsLinkService.GetMessageOptionValue(additionalOutboundXML, "Password");
            _subscriberID = RALMEFENImmsLinkService.GetMessageOptionValue(additionalOutboundXML, "SubscriberID");
            

            // TestMode selects both the environment label and the Norsavia URL attribute. The
            // label's first letter is later sent in the request as "T" or "P".
            if (lip.TestMode)
            {
                _environment = "Test";
                _norsaviaurl = RALMEFENImmsLinkService.GetMessageOptionValue(additionalOutboundXML, "NorsaviaTestUrl");
            }
            else
            {
                _environment = "Prod";
                _norsaviaurl = RALMEFENImmsLinkService.GetMessageOptionValue(additionalOutboundXML, "NorsaviaProductionUrl");
            }

            // Searches the whole document for ServiceSite elements, wherever they are nested.
            XmlNodeList xmlNodeList = additionalOutboundXML.SelectNodes("//ServiceSite");
            foreach ( XmlNode xServiceSite in xmlNodeList)
            {
                if (_visit != null)
                {
                    // The attribute is compared as text with Guid.ToString(), which gives the
                    // lowercase, hyphenated form. A Guid written in uppercase or in braces
                    // therefore does not match.
                    if (xServiceSite.Attributes["Guid"].Value != _visit.ServiceSiteUid.ToString())
                        continue;
                }
                else
                {
                    if (xServiceSite.Attributes["Guid"].Value != _patient.ServiceSiteUid.ToString())
                        continue;
                }
                _facilityID = xServiceSite.Attributes["FacilityID"].Value;
                _facilityName = xServiceSite.Attributes["FacilityName"].Value;
                // The first matching site wins, so later duplicates with the same Guid are
                // ignored.
                break;
            }

            RALMEFENImmsLinkRepository = new RALMEFENImmsLinkServiceRepository(_baseurl, _norsaviaurl, _environment);
        }

        /// <summary>
        /// Passes the request object to the shared repository and returns its response unchanged.
        /// </summary>
        public FindHistoryResponse CreateNorsaviaRequest(FindImmzHistoryJSON fihr)
        {
            return RALMEFENImmsLinkRepository.NorsaviaRequest(fihr);
        }

        public FindHistoryResponse GetImmzHistory(ObjectContext objContext, Visit visit, Person person)
        {
            // With no visit, the given person is used directly. With a visit, the person is
            // reloaded by the visit's PatientUid and the person argument is ignored.
            Person p = visit == null ? person : (new PersonFactory(objContext)).FindObject(visit.PatientUid);
            FindHistoryResponse immzHistory = new FindHistoryResponse();

            FindImmzHistoryJSON fiImmz = new FindImmzHistoryJSON();
            Authentication auth = new Authentication();
            auth.licenseKey = _licenseKey;
            auth.password = _password;
            auth.subscriberId = _subscriberID;
            fiImmz.authentication = auth;
            fiImmz.clientIP = null;
            // Sends only the environment's first letter: "Test" gives "T" and "Prod" gives "P".
            fiImmz.environment = _environment.Substring(0, 1);
            PatientData pd = new PatientData();
            Address pdAddress1 = new Address();
            pdAddress1.addressType = null;
            pdAddress1.city = p.Address1.City;
            pdAddress1.country = p.Address1.Country;
            pdAddress1.state = p.Address1.State;
            pdAddress1.streetAddress1 = p.Address1.Address1;
            pdAddress1.streetAddress2 = p.Address1.Address2;
            pdAddress1.zip = p.Address1.Zip;

            Address pdAddress2 = new Address();
            pdAddress2.addressType = null;
            pdAddress2.city = p.Address2.City;
            pdAddress2.country = p.Address2.Country;
            pdAddress2.state = p.Address2.State;
            
            pdAddress2.streetAddress1 = p.Address2.Address1;
            pdAddress2.streetAddress2 = p.Address2.Address2;
            pdAddress2.zip = p.Address2.Zip;

            List<Address> paList = new List<Address>();
            paList.Add(pdAddress1);
            if (!string.IsNullOrWhiteSpace(pdAddress2.streetAddress1)
                && !string.IsNullOrWhiteSpace(pdAddress2.city)
                && !string.IsNullOrWhiteSpace(pdAddress2.state)
                && !string.IsNullOrWhiteSpace(pdAddress2.zip))
                paList.Add(pdAddress2);

            pd.addressList = paList;

            pd.birthOrder = null;
            pd.chickenpoxHistoryDate = null;
            // The person must have a birthdate, because .Value on an empty nullable throws.
            pd.dateOfBirth = p.Birthdate.Value;
            pd.emailAddress = p.Email1;
            pd.guardianList = null;
            pd.hasChickenpoxHistory = false;
            pd.insurance = null;
            Location pdLocation = new Location();
            pdLocation.address = null;
            pdLocation.id = _facilityID;
            pdLocation.name = _facilityName;
            pd.location = pdLocation;
            if (visit != null)
            {
                // Uses the medical record number, or ExternalID when that is null or empty. It
                // comes from the visit's patient when there is a visit, and from the person's
                // patient record otherwise.
                pd.medicalRecordNumber = !string.IsNullOrEmpty(visit.Patient.MedicalRecordNumber) ? visit.Patient.MedicalRecordNumber : visit.Patient.ExternalID;
            }
            else if (visit == null)
            {
                pd.medicalRecordNumber = !string.IsNullOrEmpty(p.PatientPerson.MedicalRecordNumber) ? p.PatientPerson.MedicalRecordNumber : p.PatientPerson.ExternalID;
            }
            pd.motherMaidenName =  null;
            pd.multipleBirthIndicator = null;
            pd.patientEthnicity = null;
            pd.patientName = new Name() { firstName = p.FirstName, lastName = p.LastName, middleName = p.MiddleName, nameCode = "L", professionalSuffix = null, suffix=p.Suffix };
            pd.patientRace = null;
            pd.patientStatus = null;
            // Stamped with the local server time of the request, not a value from the record.
            pd.patientStatusDate = DateTime.Now;
            PhoneNumber ph = new PhoneNumber();
            ph.areaCode = null;
            ph.equipmentType = null;
            ph.phoneNumber = p.Phone1.PhoneNumber;
            ph.phoneType = null;
            List<PhoneNumber> phoneNumbers = new List<PhoneNumber>();
            phoneNumbers.Add(ph);
            pd.phoneNumberList = phoneNumbers;
            pd.protectionIndicator = false;
            pd.protectionIndicatorDate = null;
            pd.publicityCode = null;
            pd.publicityCodeDate = null;
            pd.registryCode = null;
            // The null-conditional leaves sex null when the person has no gender.
            pd.sex = p.Gender?.ANSICode;
            pd.ssn = p.SocialSecurityNumber;
            var msFactory = new MapSourceFactory(objContext);
            // The per-person registry ID lookup runs only when that map source exists and is
            // active. With no map item, or empty substitution text, stateRegistryId is left unset.
            var msStateRegID = msFactory.FindFirst("MapSourceUid = {0} AND Inactive != {1}", SystemGuid.MapSource_RALMEFENImmsLinkPatientRegistryID, "1");
            if (msStateRegID != null)
            {
                var mapFactory = new MapItemFactory(objContext);
                var mapItem = mapFactory.FindFirst("FindTableFromItemUid = {0} and MapSourceUid={1}", p.PersonUid, SystemGuid.MapSource_RALMEFENImmsLinkPatientRegistryID);
                if (mapItem != null && !string.IsNullOrEmpty(mapItem.SubstitutionText))
                                                pd.stateRegistryId = mapItem.SubstitutionText;
            }
            pd.vaccinationList = null;
            pd.contraindicationList = null;
            pd.forecastDetailList = null;
            fiImmz.patientData = pd;
            fiImmz.processingMode = "REALTIME";
            fiImmz.registryCodeList = null;
            fiImmz.subscriberKey = null;
            fiImmz.webServerName = "IMMSLINK-WEB";

            // The serialized text only decides whether the call is made; the object itself is what
            // goes to the repository.
            var requestBody = JsonConvert.SerializeObject(fiImmz);
            
            if (!string.IsNullOrEmpty(requestBody))
            {
                immzHistory = CreateNorsaviaRequest(fiImmz);
                // Records the metric right after each request, before the response is enriched.
                this.UpdateUsageMetric(objContext, immzHistory);
            }
      
            // Enrichment runs only when zero or one patient comes back. A reply listing two or
            // more patients is returned without local codes or formatted forecast fields.
            if (immzHistory != null && immzHistory.patientDataList != null && immzHistory.patientDataList.Count < 2)
            {
                foreach (PatientData ph1 in immzHistory.patientDataList)
                {
                    // A null vaccinationList on a returned patient is treated as empty.
                    foreach (Vaccination vax in ph1.vaccinationList ?? Enumerable.Empty<Vaccination>())
                    {
                        string vaccineCodeString;

                        // Pads single-character codes to two digits so they match the stored CVX
                        // names, for example "8" becomes "08". Longer codes are used unchanged.
                        if (vax.vaccineCode.Length < 2)
                        {
                            vaccineCodeString = "0" + vax.vaccineCode;
                        }
                        else
                        {
                            vaccineCodeString = vax.vaccineCode;
                        }

                        // Looks up the CVX code by its padded name. This lookup does not filter on
                        // an inactive flag, while the type-of-vaccine lookup below accepts only
                        // active rows.
                        ListCVXCode cvxcode = (new ListCVXCodeFactory(objContext)).FindFirst("Name = {0}", vaccineCodeString);
                        if (cvxcode != null)
                        {
                            ListTypeofVaccine t = (new ListTypeofVaccineFactory(objContext)).FindFirst("CVXCodeUid = {0} AND Inactive = {1}", cvxcode.CVXCodeUid, 0);
                            // The display text is the padded code, a space and the short
                            // description, for example "08 " followed by that description.
                            vax.CVX = vaccineCodeString + " " + cvxcode.CVXShortDesc;
                            if (t != null)
                            {
                                vax.typeOfVaccineName = t.Name;
                                vax.typeOfVaccineUid = t.TypeofVaccineUid;
                                // validCVXCode is true only when both the CVX code and an active
                                // vaccine type linked to it are found.
                                vax.validCVXCode = true;
                            }
                            else
                            {
                                vax.validCVXCode = false;
                            }

                        }
                        else
                        {
                            vax.validCVXCode = false;
                            // With no CVX match, the display text is just the padded code with no
                            // description.
                            vax.CVX = vaccineCodeString;
                        }

                        // Each helper returns Guid.Empty when the reply's value is empty or has no
                        // active local match, so callers must treat Guid.Empty as "not mapped".
                        vax.administrationRouteUid = SetAdministrationRouteUid(objContext, vax.administrationRoute);
                        vax.administrationSiteUid = SetAdministrationSiteUid(objContext, vax.administrationSite);
                        vax.manufacturerCodeUid = SetMFRUid(objContext, vax.manufacturerCode);
                        vax.vfcStatusUid = SetVFCEligibilityUid(objContext, vax.vfcStatus);

                    }
                }
            }

            if (immzHistory != null && immzHistory.patientDataList != null && immzHistory.patientDataList.Count < 2)
            {
                foreach (PatientData ph1 in immzHistory.patientDataList)
                {
                    foreach (ForecastDetail forecast in ph1.forecastDetailList)
                    {
                        // familyCode is cleared before it is built up. cvxCodeDesc is not cleared,
                        // so text is appended to whatever value it already holds.
                        forecast.familyCode = "";
                        // The vaccine group name is reused as the display name of the vaccine
                        // type.
                        forecast.typeOfVaccineName = forecast.vaccineGroup;
                        if (forecast.recommendedVaccinesList != null)
                        {
                            // The last entry in the list is the one written without a trailing
                            // separator. For CVX codes "10" and "110", familyCode becomes "10,
                            // 110".
                            Vaccine recVax = forecast.recommendedVaccinesList.Last();
                            foreach (Vaccine vax in forecast.recommendedVaccinesList)
                            {
                                if (!vax.Equals(recVax)) 
                                {
                                    forecast.familyCode += vax.vaccineCvx + ", ";
                                    forecast.cvxCodeDesc += vax.vaccineName + ", ";
                                }
                                else
                                {
                                    forecast.familyCode += vax.vaccineCvx;
                                    forecast.cvxCodeDesc += vax.vaccineName;
                                }

                            }
                        }
                        // Each date must be exactly yyyyMMdd, e.g. "20240315" becomes
                        // "2024-03-15"; an empty max allowable or past due date is left null, and
                        // any other null or other form throws and ends the whole call.
                        forecast.parsedMaxAllowableDate = string.IsNullOrEmpty(forecast.maxAllowableDate) ? null : DateTime.ParseExact(forecast.maxAllowableDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                        forecast.parsedMinAllowableDate = DateTime.ParseExact(forecast.minAllowableDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                        forecast.parsedPastDueDate = string.IsNullOrEmpty(forecast.pastDueDate) ? null : DateTime.ParseExact(forecast.pastDueDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                        forecast.parsedRecommendedDate = DateTime.ParseExact(forecast.recommendedDate, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToString("yyyy-MM-dd");
                    }

                }
            }
            return immzHistory;
        }

        /// <summary>
        /// The call is skipped when the response is null or has no status. Only the exact,
        /// case-sensitive status "ok" counts as success, so "OK" or any other value is logged as a
        /// failure.
        /// </summary>
        public void UpdateUsageMetric(ObjectContext objContext, FindHistoryResponse response)
        {
            if (response != null && !string.IsNullOrEmpty(response.status))
            {
                // Runs the named database routine with one parameter, the success or failure
                // subtype. Its result is discarded.
                objContext.ExecuteScalar("UpdateQBPUsageMetric", new List<IDataParameter>(new IDataParameter[]
              {
                    new DbDataParameter ("InputSubType", response.status == "ok" ? UsageMetricConstants.RWT_Success_SubType : UsageMetricConstants.RWT_Failure_SubType)
              }));
            }
        }

        private Guid SetAdministrationRouteUid(ObjectContext objContext, string adminRoute)
        {
            ListVaccineRouteFactory vFactory = new ListVaccineRouteFactory(objContext);

            if (!string.IsNullOrEmpty(adminRoute))
            {
                // The same text is matched against either ExternalID or Name, and only active rows
                // are searched. When several rows match, FindFirst returns one of them.
                ListVaccineRoute vaccinereute = vFactory.FindFirst("(ExternalID = {0} OR Name = {0}) AND Inactive = {1} ", adminRoute, 0);

                if (vaccinereute != null)
                {
                    return vaccinereute.VaccineRouteUid;
                }
            }

            // Guid.Empty is returned both for empty input and for no match, so the two cases look
            // the same to the caller.
            return Guid.Empty;
        }

        private Guid SetAdministrationSiteUid(ObjectContext objContext, string adminSite)
        {
            ListVaccineSiteFactory vFactory = new ListVaccineSiteFactory(objContext);

            
            if (!string.IsNullOrEmpty(adminSite))
            {
                // Uses the same matching rule as the route lookup above, applied to vaccine sites.
                ListVaccineSite vaccinesite = vFactory.FindFirst("(ExternalID = {0} OR Name = {0}) AND Inactive = {1}", adminSite, 0);

                if (vaccinesite != null)
                {
                    return vaccinesite.VaccineSiteUid;
                }
            }

            return Guid.Empty;
        }


        private Guid SetMFRUid(ObjectContext objContext, string mfrCode)
        {
            
            ListVaccineMfrFactory vFactory = new ListVaccineMfrFactory(objContext);


            if (!string.IsNullOrEmpty(mfrCode))
            {
                
                // Uses the same matching rule, applied to vaccine manufacturers.
                ListVaccineMfr vaccineMFR = vFactory.FindFirst("(ExternalID = {0} OR Name = {0}) AND Inactive = {1}", mfrCode, 0);

                if (vaccineMFR != null)
                {
                    return vaccineMFR.VaccineMfrUid;
                }
            }

            return Guid.Empty;
        }

        private Guid SetVFCEligibilityUid(ObjectContext objContext, string vfcStatus)
        {

            ListVFCEligibilityFactory vFactory = new ListVFCEligibilityFactory(objContext);

            if (!string.IsNullOrEmpty(vfcStatus))
            {
                // Uses the same matching rule, applied to VFC eligibility values.
                ListVFCEligibility vfcEligibility = vFactory.FindFirst("(ExternalID = {0} OR Name = {0}) AND Inactive = {1}", vfcStatus, 0);

                if (vfcEligibility != null)
                {
                    return vfcEligibility.VFCEligibilityUid;
                }
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Same lookup as in RxDispositionService: reads the attribute from the document's root
        /// element and returns null when absent.
        /// </summary>
        private static String GetMessageOptionValue(XmlNode xMapping, string optionName)
        {

            var xNode = xMapping;

            if (xNode.NodeType == XmlNodeType.Document)
            {

                xNode = ((XmlDocument)xNode).DocumentElement;

            }

            if (xNode.Attributes != null && xNode.Attributes[optionName] != null)
            {

                return xNode.Attributes[optionName].Value;

            }

            return null;

        }




    }

}

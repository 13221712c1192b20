/*
 * Builds a copay request from an earlier PMBC pricing response, sends it through an RTPS
 * repository and returns the outcome as an RTPS response DTO. An instance made with the
 * data-context constructor drives the flow. getConnectiveRxRTPSCopayReccomendations loads the
 * active integration partner, checks its settings and the provider opt-out list, then branches on
 * the PMBC status, and for an original-status response calls getRTPSRecommendations. That method
 * loads patient, eligibility and provider records under a lock on the shared context.
 * GetCRXService then builds a second instance, configured from the partner XML, whose builder
 * methods turn those records into request DTOs before its repository sends them. Builder errors
 * end the flow with InvalidSCR, and every outcome is stored in the public ResponseDTO field.
 */
using AppService.Core.Models.Surescripts;
using AppService.Core.Models.Surescripts.PMBC;
using cyviRix.Framework.Types;
using cyviRix.Prm.BusinessObject;
using log4net;
using Neo.Framework;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using cyviRix.FrameworkBO.WebServices.RestClients.ConnectiveRxRTPS.DTO;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.WebServices.RestClients.ConnectiveRxRTPS;
using Neo.Core;
using ResponseDto = AppService.Core.Models.Surescripts.PMBC.ResponseDto;
using RTPSResponseDto = AppService.Core.Models.Surescripts.RTPS.ResponseDto;

namespace cyviRix.FrameworkBO.WebServices
{
    public class ConnectiveRxRTPSService
    {
        /// <summary>
        /// Set only by the URL-based constructor, so only instances returned by GetCRXService can
        /// send requests through CreateNorsaviaRequest.
        /// </summary>
        private ConnectiveRxRTPSRepository connectiveRxRTPSRepository;
        private Neo.Core.ObjectContext context;
        /// <summary>
        /// Loaded by getConnectiveRxRTPSCopayReccomendations and read again by
        /// getRTPSRecommendations, so that method needs the first one to have run; with a null
        /// partner, GetCRXService would throw on the null reference.
        /// </summary>
        private ListIntegrationPartner integrationPartner;
        private ResponseDto pmbcResponse;
        private Guid? providerUid, patientRxEligibilityUid;
        /// <summary>
        /// Starts with status Null and is overwritten on every path of the request flow, including
        /// the exception path, so callers can read the last result here as well as from the
        /// returned task.
        /// </summary>
        public RTPSResponseDto ResponseDTO = new RTPSResponseDto { Status = StatusEnum.Null };
        private Patient patient;
        private PatienteRxEligibility patienteRxEligibility;
        private ViewProvider provider;
        /// <summary>
        /// Constructor for the orchestrating instance: it keeps the shared data context, the PMBC
        /// response and the two optional keys used later to look up the provider and the
        /// eligibility record.
        /// </summary>
        public ConnectiveRxRTPSService(Neo.Core.ObjectContext context, ResponseDto pmbcResponse, Guid? providerUid, Guid? patientRxEligibilityUid)
        {
            this.context = context;
            this.pmbcResponse = pmbcResponse;
            this.providerUid = providerUid;
            this.patientRxEligibilityUid = patientRxEligibilityUid;
        }
        /// <summary>
        /// Only drops the reference to the shared context; it does not dispose it, because the
        /// context belongs to the caller.
        /// </summary>
        ~ConnectiveRxRTPSService()
        {
            context = null;
        }

        /// <summary>
        /// Constructor for the sending instance: it only creates the repository and leaves the
        /// context and the PMBC fields unset.
        /// </summary>
        public ConnectiveRxRTPSService(string _norsaviaurl, string _baseurl, string environment)
        {
            connectiveRxRTPSRepository = new ConnectiveRxRTPSRepository(_baseurl, _norsaviaurl, environment);

        }
        public RTPSResponseDto CreateNorsaviaRequest(RTPSRequest requestDTO)
        {
            return connectiveRxRTPSRepository.GetRTPSResponse(requestDTO);
        }

        /// <summary>
        /// Runs the whole check-and-send sequence on a thread-pool task. Any exception thrown
        /// inside, including an XML parse failure in the opt-out check, is returned as an Error
        /// status with the message as the deny reason and the stack trace in ResponseXml.
        /// </summary>
        public Task<RTPSResponseDto> getConnectiveRxRTPSCopayReccomendations()
        {


            return Task.Run(() =>
            {

                try
                {

                    //Evaluate if we have all the required info.
                    //Get Sender Info.
                    integrationPartner = new ListIntegrationPartnerFactory(context).FindUnique("IntegrationPartnerUid={0} AND Inactive != {1}", SystemGuid.ListIntegrationPartnerConnectiveRxRTPSUid, "1");


                    // The request is skipped with NoRecommendations when the partner is missing or
                    // inactive, has no outbound settings XML, or lists this provider under its
                    // opt-out settings.
                    if (integrationPartner == null || string.IsNullOrEmpty(integrationPartner.AdditionalOutboundXML) || IsProviderOptedOutOfRecommendations(integrationPartner.AdditionalOutboundXML,providerUid))
                    {

                        ResponseDTO = CreateRTPSResponse(StatusEnum.NoRecommendations);
                        return ResponseDTO;
                    }

                    // Only an original-status PMBC response leads to a new request. A server
                    // denial is reported as ServerErrorDenied, and any other status is passed on
                    // as the RTPS status without contacting the service.
                    switch (pmbcResponse.Status)
                    {
                        case StatusEnum.ServerErrorDenied:

                            ResponseDTO = CreateRTPSResponse(StatusEnum.ServerErrorDenied);
                            break;
                        case StatusEnum.RequestStatusOriginal:

                            ResponseDTO =  getRTPSRecommendations(out var responsexml);
                            break;
                        default:


                            ResponseDTO = CreateRTPSResponse(pmbcResponse.Status);
                            break;
                    }
                    return ResponseDTO;
                }
                catch (Exception e)
                {

                    ResponseDTO = CreateRTPSResponse(StatusEnum.Error,e.Message);
                    ResponseDTO.TransmitStatus.ResponseXml = e.StackTrace;
                    return ResponseDTO;
                }

            });

        }
        /// <summary>
        /// Parses the partner's settings XML and reports whether any ProviderOptOut/Provider
        /// element names this provider. The path is relative to the document, so the root element
        /// must be named settings for any entry to be found.
        /// </summary>
        private bool IsProviderOptedOutOfRecommendations(string additionalOutboundXML, Guid? providerUid)
        {

            XDocument xDoc = XDocument.Parse(additionalOutboundXML);
            List<Guid> guids = new List<Guid>();
            var ProviderOptoutList = xDoc.XPathSelectElements("settings/ProviderOptOut/Provider");

            foreach (var Provider in ProviderOptoutList)
            {

                var Guid = XUtil.GetAttributeValue<string>(Provider, "Guid", "");
                // This is a substring test on the Guid attribute, so an attribute that holds
                // several Guid strings still matches as long as one of them is this provider's.
                if ((!string.IsNullOrEmpty(Guid)) && Guid.Contains(providerUid.ToString()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Collects the records, builds every request part on a GetCRXService instance, sends the
        /// request and stores the reply in ResponseDTO. The first builder that reports errors stops
        /// the flow, and its messages, joined by newlines, become the InvalidSCR deny reason.
        /// </summary>
        public RTPSResponseDto getRTPSRecommendations(out string responsexml)
        {
            responsexml = "";
            // The lookups share one data context with other work, so they run under a lock on that
            // same context object.
            lock (context)
            {
                // A PatientID that does not parse as a Guid leaves patient null; CreatePatient
                // then reports that the patient was not found, and the result is InvalidSCR.
                patient = Guid.TryParse(pmbcResponse.Metric.PatientID, out var patientID) ? new PatientFactory(context).FindFirst("PersonUid={0}", patientID) : null;
                patienteRxEligibility = this.patientRxEligibilityUid != null && this.patientRxEligibilityUid != Guid.Empty ? new PatienteRxEligibilityFactory(context).FindFirst("PatienteRxEligibilityUid = {0}", patientRxEligibilityUid) : null;
                provider = this.providerUid != null && this.providerUid != Guid.Empty ? new ViewProviderFactory(context).FindFirst("PersonUid={0}", providerUid) : null;
            }


            // Checked after the lookups: a context that has been disposed in the meantime yields
            // AuthenticationFailure, and no request is built.
            if (context.IsDisposed)
            {
                ResponseDTO = CreateRTPSResponse(StatusEnum.AuthenticationFailure);
                return ResponseDTO;
            }

            // The builders run on the returned sending instance, which holds the repository. The
            // results come back to this instance, which keeps them in its own ResponseDTO.
            var crxService = GetCRXService(integrationPartner);


            RTPSHeaderDTO header = crxService.CreateHeader(integrationPartner.AdditionalOutboundXML);

            var patientDTO = crxService.CreatePatient(patient, out var Error);
            if (Error.Count > 0)
            {

                return ResponseDTO = CreateRTPSResponse(StatusEnum.InvalidSCR, string.Join("\n", Error.ToArray()));

            }
            RTPSPrescriberDTO prescribder = crxService.CreatePrescriber(provider, out var Error1);
            if (Error1.Count > 0)
            {
                return ResponseDTO = CreateRTPSResponse(StatusEnum.InvalidSCR, string.Join("\n", Error1.ToArray()));
            }

            // Insurance produces no errors; a missing eligibility record just leaves the group and
            // plan ids null.
            RTPSInsuranceDTO insurance = crxService.CreateInsurance(patienteRxEligibility);
            RTPSMedicationRequestedInformationDTO medicationRequestedInformation = crxService.CreateMedReqInfoDTO(pmbcResponse, out var Error2);
            if (Error2.Count > 0)
            {

                return ResponseDTO = CreateRTPSResponse(StatusEnum.InvalidSCR, string.Join("\n", Error2.ToArray()));
            }
            RTPSRequest requestDTO = new RTPSRequest { header = header, patient = patientDTO, prescriber = prescribder, insurance = insurance, medicationRequestedInformation = medicationRequestedInformation };
            ResponseDTO = crxService.CreateNorsaviaRequest(requestDTO);
            // Only a successful reply that names an NDC gets a drug description, which is looked
            // up among the PMBC medications. If no medication matches, the drug stays null.
            if (ResponseDTO.Status == StatusEnum.RequestStatusOriginal)
            {
                if (!string.IsNullOrEmpty(ResponseDTO?.copayAssistance?.responseNDC))
                {
                    ResponseDTO.copayAssistance.drug = getDrug(pmbcResponse, ResponseDTO?.copayAssistance?.responseNDC);
                }
            }


            return ResponseDTO;
        }
        /// <summary>
        /// Returns the description of the first PMBC medication whose product code equals the NDC
        /// exactly (case-sensitive), or null when there are no medications or no match.
        /// </summary>
        public string getDrug(ResponseDto pmbcResponse, string NDC)
        {
            if (pmbcResponse.Medications == null) return null;
            foreach (MedicationDto medicationDto in pmbcResponse.Medications)
            {
                if (NDC.Equals(medicationDto.ProductCode)) return medicationDto.Description;
            }
            return null;
        }

        /// <summary>
        /// The settings XML parameter is not read; the header carries only the current UTC time
        /// (for example 2024-05-01T13:45:00Z, where T and Z are literal characters) and a new
        /// random transaction id.
        /// </summary>
        private RTPSHeaderDTO CreateHeader(string additionalOutboundXML)
        {
            RTPSHeaderDTO dto = new RTPSHeaderDTO
            {
                sentTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"),
                txId = Guid.NewGuid().ToString(),
            };

            return dto;
        }
        /// <summary>
        /// Builds a result that holds only a status, with the status name and an optional deny
        /// reason copied into TransmitStatus for the caller.
        /// </summary>
        private static RTPSResponseDto CreateRTPSResponse(StatusEnum status, string reason = "")
        {

            return new RTPSResponseDto()
            {
                Status = status,
                TransmitStatus = new TransmitStatusDto()
                {
                    Status = status.ToString(),
                    DenyStatus = reason
                }
            };
        }

        /// <summary>
        /// Errors are collected rather than thrown, so a single pass can report every missing
        /// patient field. Missing state or zip codes are not treated as errors.
        /// </summary>
        public RTPSPatientDTO CreatePatient(Patient patient, out List<string> Error)
        {
            Error = new List<string>();

            // Initialize DTO
            RTPSPatientDTO patientDTO = new RTPSPatientDTO();
            if (patient != null)
            {
                // Set gender
                if (patient.Person.Gender != null)
                    patientDTO.gender = (patient.Person.Gender.ANSICode.ToUpper() == "M" || patient.Person.Gender.ANSICode.ToUpper() == "F" || patient.Person.Gender.ANSICode == "F")
                                        ? patient.Person.Gender.ANSICode : "U";
                else
                    Error.Add("Patient Gender is not specified.");

                // Set state code from either of the available addresses
                patientDTO.stateCode = patient.Person.Address1?.State ?? patient.Person.Address2?.State;

                // Set zip code from one of the addresses
                patientDTO.zipCode = patient.Person.Address1?.Zip ?? patient.Person.Address2?.Zip;

                // Set date of birth and validate
                patientDTO.dateOfBirth = (patient.Person.Birthdate != null)
                                         ? getFormatedBirthdate(patient.Person.Birthdate)
                                         : null;
                // This also catches a birthdate that formats to an empty string, not only a
                // missing one.
                if (string.IsNullOrEmpty(patientDTO.dateOfBirth))
                    Error.Add("Patient Birthdate is not  not specified.");

                
            }
            else
                Error.Add(" Patient not found.");



            return patientDTO;       

        }
        /// <summary>
        /// Converts the date to eight digits in year, month, day order with no separators.
        /// </summary>
        private string getFormatedBirthdate(NeoDate birthdate)
        {
            NeoDate date = birthdate;
            PrmDateTime dt = new PrmDateTime(date);
            return dt.ToString("yyyyMMdd");
        }

        //3.18 patientSpecificPricingCoverages is Conditional.
        private RTPSInsuranceDTO CreateInsurance(PatienteRxEligibility patienteRxEligibility)
        {
            // Only the group id and plan id are sent; with no eligibility record, both are null.
            RTPSInsuranceDTO insurance = new RTPSInsuranceDTO
            {
                groupId = (patienteRxEligibility != null) ? patienteRxEligibility.GroupID : null,
                planId = (patienteRxEligibility != null) ? patienteRxEligibility.HealthPlanID : null
            };
            return insurance;
        }



        /// <summary>
        /// Each address field falls back to the second address on its own, so a first address with
        /// a blank city but a set state can yield a mixed result. Only a missing state or zip is
        /// reported as an error; the NPI is copied without a check.
        /// </summary>
        private RTPSPrescriberDTO CreatePrescriber(ViewProvider provider, out List<string> Error)

        {
            Error = new List<string>();
            // Initialize DTO
            RTPSPrescriberDTO dto = new RTPSPrescriberDTO();
            if (provider != null)
            {
                // Set basic provider info
                dto.npi = provider.NPI;
                dto.addressLine1 = provider.Address1?.Address1 ?? provider.Address2?.Address1;
                dto.addressLine2 = provider.Address1?.Address2 ?? provider.Address2?.Address2;
                dto.city = provider.Address1?.City ?? provider.Address2?.City;
                dto.stateCode = provider.Address1?.State ?? provider.Address2?.State;
                dto.zipCode = provider.Address1?.Zip ?? provider.Address2?.Zip;
                if (dto.stateCode == null || dto.zipCode == null)
                    Error.Add(" Prescriber state Code (or) zipCode is null.");
            }
            else
                Error.Add("Provider is not specified.");


            
            return dto;
        }

        /// <summary>
        /// The medication whose alternative type is Unspecified is treated as the requested drug,
        /// and every other medication becomes an alternative. A null medication list or a list with
        /// no requested drug is an error, and the DTO is returned unfilled.
        /// </summary>
        private RTPSMedicationRequestedInformationDTO CreateMedReqInfoDTO(ResponseDto pmbcResponse, out List<string> Error)
        {
            Error = new List<string>();
            // Initialize DTO
            RTPSMedicationRequestedInformationDTO dto = new RTPSMedicationRequestedInformationDTO();
            dto.alternatives = new List<Alternative>();
            if (pmbcResponse.Medications == null)
            {
                Error.Add("No Medications recieved.");
                return dto;
            }
            if (!CheckselectedMedExists(pmbcResponse))
            {
                Error.Add("Selected Medication formulary is not returned by Surescripts PMBC Response.");
                return dto;
            }
            foreach (MedicationDto medications in pmbcResponse.Medications)
            {
                // If several medications are Unspecified, each one overwrites medicationRequested,
                // so the last one processed is kept.
                if (medications.MedicationAlternativeType == MedicationAlternativeTypeEnum.Unspecified)
                {
                    dto.medicationRequested = new RTPSMedicationRequestedDTO
                    {
                        ndc = medications.ProductCode,
                        drugDescription = medications.Description,
                    };
                    // Coverage errors are only checked for the requested drug; for that drug they
                    // end the loop at once and become the method's errors.
                    dto.patientSpecificPricingCoverages = getPatientSpecificCoverages(medications, out var Error1);
                    if (Error1.Count > 0)
                    {
                        Error = Error1;
                        return dto;
                    }

                }
                else
                {
                    Alternative alternative = new Alternative
                    {
                        alternativlanleRiation = new AlternativeMedication { ndc = medications.ProductCode, drugDescription = medications.Description },
                        patientSpecificPricingCoverages = getPatientSpecificCoverages(medications, out var Error2)

                    };
                    dto.alternatives.Add(alternative);
                }


            }
            return dto;
        }
        /// <summary>
        /// Builds one pharmacy-and-pricing pair per PMBC coverage entry. A null coverage list gives
        /// an empty list with no errors.
        /// </summary>
        private List<PatientSpecificPricingCoverage> getPatientSpecificCoverages(MedicationDto med, out List<string> Error)
        {

            Error = new List<string>();
            List<PatientSpecificPricingCoverage> patientSpecificPricingCoverages = new List<PatientSpecificPricingCoverage>();
            if (med.PricingCoverages == null) return patientSpecificPricingCoverages;
            foreach (PricingCoverageDto pricVoverageItem in med.PricingCoverages)
            {

                patientSpecificPricingCoverages.Add(new PatientSpecificPricingCoverage()
                {
                    pharmacy = GetPharmacy(pricVoverageItem),
                    pricingCoverage = GetPricingCoverage(pricVoverageItem, out var Error1),

                });
                Error = Error1;
            }

            return patientSpecificPricingCoverages;
        }
        /// <summary>
        /// Reads the service URLs from attributes on the root element of the partner's outbound
        /// XML. TestMode selects the test attributes and the TEST environment; otherwise the
        /// production attributes and PROD are used.
        /// </summary>
        public static ConnectiveRxRTPSService GetCRXService(ListIntegrationPartner lis)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(lis.AdditionalOutboundXML);
            string _baseUrl;
            string _norsaviaUrl;
            string _environment;
            if (lis.TestMode)
            {
                _environment = "TEST";
                _baseUrl = GetMessageOptionValue(doc, "norsaviaTestBaseUrl");
                _norsaviaUrl = GetMessageOptionValue(doc, "testBaseUrl");
            }

            else
            {
                _environment = "PROD";
                _baseUrl = GetMessageOptionValue(doc, "norsaviaProdBaseUrl");
                _norsaviaUrl = GetMessageOptionValue(doc, "baseUrl");
            }

            // The local names are crossed with the attribute names, but by position the
            // norsavia*BaseUrl value reaches the constructor's _norsaviaurl parameter, and the
            // plain testBaseUrl or baseUrl value reaches _baseurl.
            return new ConnectiveRxRTPSService(_baseUrl, _norsaviaUrl, _environment);
           
        }

        /// <summary>
        /// Maps the trimmed PMBC pharmacy type label to an RTPS pharmacy type name. For example, "
        /// (Mail) " trims to "(Mail)" and becomes the enum name Mail; an unlisted label becomes an
        /// empty string. Only the NCPDP id is carried over, and the NPI is left null.
        /// </summary>
        public pharmacyDTO GetPharmacy(PricingCoverageDto pmbcPricingCoverage)
        {
            Dictionary<string, string> pharmacyType = new Dictionary<string, string>
            {
                {"(Retail(90Day)","90DayAtRetail"},
                {"(Mail)",Surescripts.RFS.PharmacyType1.Mail.ToString()},
                {"(Retail)",Surescripts.RFS.PharmacyType1.Retail.ToString()},
                {"(Specialty)",Surescripts.RFS.PharmacyType1.Specialty.ToString()}

            };

            var dto =  new pharmacyDTO
            {

                pharmacyType = pharmacyType.ContainsKey(pmbcPricingCoverage.PharmacyType.Trim()) ? pharmacyType[pmbcPricingCoverage.PharmacyType.Trim()] : string.Empty,
                ncpdpId = pmbcPricingCoverage.PharmacyId,
                npi = null
            };
            return dto;
        }
        /// <summary>
        /// Returns true when any medication has the Unspecified alternative type. The caller must
        /// first make sure Medications is not null.
        /// </summary>
        public bool CheckselectedMedExists(ResponseDto pmbcResponse)
        {
            bool SelectedMedexists = false;
            foreach (MedicationDto medications in pmbcResponse.Medications)
            {
                if (medications.MedicationAlternativeType == MedicationAlternativeTypeEnum.Unspecified)
                {
                    SelectedMedexists = true;

                }

            }
            return SelectedMedexists;
        }
        /// <summary>
        /// Converts one PMBC coverage entry into an RTPS pricing block. Missing days supply or
        /// quantity are recorded as errors, but the errors are cleared when the entry is not for
        /// the requested pharmacy, so only the requested pharmacy's entry can fail validation.
        /// </summary>
        public pricingCoverageDTO GetPricingCoverage(PricingCoverageDto pmbcPricingCoverage, out List<string> Error)
        {
            Error = new List<string>();
            pricingCoverageDTO dto = new pricingCoverageDTO();
            dto.isRequestedPharmacy = pmbcPricingCoverage.Pharmacy.SelectedPharmacy ? true : false; ;
            //3.2.2.2.1 daysSupplyPriced is Needed
            if (Int32.TryParse(pmbcPricingCoverage.DaysSupplyPriced, out var daysSupplyPriced))
            {
                dto.daysSupplyPriced = daysSupplyPriced;
            }
            else
            {
                Error.Add("Days supply priced was not specified.");
            }
            //3.2.2.2.2 quantityPriced is Needed
            string formattedSstring = string.IsNullOrEmpty(pmbcPricingCoverage.QuantityPriced) || string.IsNullOrWhiteSpace(pmbcPricingCoverage.QuantityPriced)
                                        ? string.Empty
                                        : pmbcPricingCoverage.QuantityPriced.Contains("-")
                                            ? pmbcPricingCoverage.QuantityPriced.Substring(0, pmbcPricingCoverage.QuantityPriced.IndexOf("-")).Trim()
                                            : pmbcPricingCoverage.QuantityPriced.Contains("(")
                                                ? pmbcPricingCoverage.QuantityPriced.Substring(0, pmbcPricingCoverage.QuantityPriced.IndexOf("(")).Trim()
                                                : pmbcPricingCoverage.QuantityPriced;

            if (Int32.TryParse(formattedSstring, out var quantityPriced))
            {
                dto.quantityPriced = quantityPriced;
            }
            else
            {
                Error.Add("Quality Priced was not specified.");
            }

            //3.2.2.2.3 quantityUnitOfMeasure is Needed 
            dto.quantityUnitOfMeasure = !string.IsNullOrEmpty(pmbcPricingCoverage.QuantityPriced) && pmbcPricingCoverage.QuantityPriced.Contains("(") ? NCPDP_QuantityUnitOfMeasure(pmbcPricingCoverage.QuantityPriced.Remove(pmbcPricingCoverage.QuantityPriced.IndexOf(')')).Substring(pmbcPricingCoverage.QuantityPriced.IndexOf('(') + 1)) : string.Empty;



            // Each amount is only set when its text parses: the plan, out-of-pocket and deductible
            // amounts accept whole numbers only, and the patient amount accepts decimals. Text
            // that does not parse leaves the field at its default without adding an error.
            if (Int32.TryParse(pmbcPricingCoverage.PlanPayAmount, out var planPayAmount))
            {
                dto.planPayAmount = planPayAmount;
            }

            if (Double.TryParse(pmbcPricingCoverage.PatientPayAmount, out var estimatedPatientPayAmount))
            {
                dto.estimatedPatientPayAmount = estimatedPatientPayAmount;

            }
            if (Int32.TryParse(pmbcPricingCoverage.OutOfPocketAppliedAmount, out var oopAppliedAmount))
            {
                dto.oopAppliedAmount = oopAppliedAmount;
            }
            if (int.TryParse(pmbcPricingCoverage.OutOfPocketRemainingAmount, out var oopRemainingAmount))
            {
                dto.oopRemainingAmount = oopRemainingAmount;
            }
            if (int.TryParse(pmbcPricingCoverage.DeductibleAppliedAmount, out var deductibleAppliedAmount))
            {
                dto.deductibleAppliedAmount = deductibleAppliedAmount;
            }
            if (int.TryParse(pmbcPricingCoverage.DeductibleRemainingAmount, out var deductibleRemainingAmount))
            {
                dto.deductibleRemainingAmount = deductibleRemainingAmount;
            }
            dto.drugStatus = pmbcPricingCoverage.DrugStatus;

            dto.coverageAlerts = new List<string>();
            // A null alert array becomes an empty list, so coverageAlerts is never null.
            dto.coverageAlerts.AddRange(pmbcPricingCoverage.CoverageAlerts != null ? pmbcPricingCoverage.CoverageAlerts : new string[] { });

            dto.formularyStatus = pmbcPricingCoverage.FormularyStatus;
            dto.priorAuthRequired = pmbcPricingCoverage.PriorAuthRequired;


            if (!dto.isRequestedPharmacy)
            {
                Error.Clear();

            }


            return dto;
        }

        /// <summary>
        /// Reads an attribute from the document's root element. A declaration or comment placed
        /// before the root element is skipped.
        /// </summary>
        private static string GetMessageOptionValue(XmlNode xMapping, string optionName)
        {
            // Accepts either the document or an element; a document is replaced by its root
            // element, and a missing attribute yields null.
            XmlNode curNode = xMapping;
            if (curNode.NodeType == XmlNodeType.Document) curNode = ((XmlDocument)curNode).DocumentElement;

            if (curNode.Attributes != null && curNode.Attributes[optionName] != null)
            {
                return curNode.Attributes[optionName].Value;
            }

            return null;
        }
        /// <summary>
        /// Maps an NCPDP unit-of-measure name to its code with an exact, case-sensitive match on
        /// the name. Any name not listed, including null, returns an empty string.
        /// </summary>
        public static string NCPDP_QuantityUnitOfMeasure(string code)
        {
            switch (code)
            {
                case "Ampule":
                    return "C48473";
                case "Applicator":
                    return "C62412";
                case "Applicatorful":
                    return "C78783";
                case "Bag":
                    return "C48474";
                case "Bar":
                    return "C48475";
                case "Bead":
                    return "C53495";
                case "Blister":
                    return "C54564";
                case "Block":
                    return "C53498";
                case "Bolus":
                    return "C48476";
                case "Bottle":
                    return "C48477";
                case "Box":
                    return "C48478";
                case "Can":
                    return "C48479";
                case "Canister":
                    return "C62413";
                case "Caplet":
                    return "C64696";
                case "Capsule":
                    return "C48480";
                case "Carton":
                    return "C54702";
                case "Cartridge":
                    return "C48481";
                case "Case":
                    return "C62414";
                case "Cassette":
                    return "C69093";
                case "Container":
                    return "C48484";
                case "Cylinder":
                    return "C48489";
                case "Disk":
                    return "C48490";
                case "Dose Pack":
                    return "C62417";
                case "Dual Pack":
                    return "C96265";
                case "Each":
                    return "C64933";
                case "Film":
                    return "C53499";
                case "Fluid Ounce":
                    return "C48494";
                case "Gallon":
                    return "C48580";
                case "Gram":
                    return "C48155";
                case "Gum":
                    return "C69124";
                case "Implant":
                    return "C48499";
                case "Inhalation":
                    return "C48501";
                case "Inhaler":
                    return "C62275";
                case "Inhaler Refill":
                    return "C62418";
                case "Insert":
                    return "C62276";
                case "Intravenous Bag":
                    return "C67283";
                case "Kilogram":
                    return "C28252";
                case "Kit":
                    return "C48504";
                case "Liter":
                    return "C48505";
                case "Lozenge":
                    return "C48506";
                case "Metric Drop":
                    return "C48491";
                case "Milligram":
                    return "C28253";
                case "Milliliter":
                    return "C28254";
                case "Millimeter":
                    return "C28251";
                case "Nebule":
                    return "C71204";
                case "Needle Free Injection":
                    return "C100052";
                case "Ocular System":
                    return "C69086";
                case "Ounce":
                    return "C48519";
                case "Package":
                    return "C48520";
                case "Packet":
                    return "C48521";
                case "Pad":
                    return "C65032";
                case "Paper":
                    return "C82484";
                case "Patch":
                    return "C48524";
                case "Pint":
                    return "C48529";
                case "Pouch":
                    return "C48530";
                case "Pound":
                    return "C48531";
                case "Puff":
                    return "C65060";
                case "Quart":
                    return "C48534";
                case "Ring":
                    return "C62609";
                case "Sachet":
                    return "C71324";
                case "Scoopful":
                    return "C48536";
                case "Sponge":
                    return "C53502";
                case "Spray":
                    return "C48537";
                case "Stick":
                    return "C53503";
                case "Strip":
                    return "C48538";
                case "Suppository":
                    return "C48539";
                case "Swab":
                    return "C53504";
                case "Syringe":
                    return "C48540";
                case "Tablespoon":
                    return "C48541";
                case "Tablet":
                    return "C48542";
                case "Tabminder":
                    return "C62421";
                case "Tampon":
                    return "C48543";
                case "Teaspoon":
                    return "C48544";
                case "Tray":
                    return "C54704";
                case "Troche":
                    return "C48548";
                case "Tube":
                    return "C48549";
                case "Unspecified":
                    return "C38046";
                case "Vial":
                    return "C48551";
                case "Wafer":
                    return "C48552";
                case "French":
                    return "C101680";
                case "Milliequivalent":
                    return "C48512";
                case "Pre-filled Pen Syringe":
                    return "C97717";
                case "Pump":
                    return "C111984";
                case "Device":
                    return "C16830";
                case "Lancet":
                    return "C120263";
                case "Pen Needle":
                    return "C120216";
                default:
                    return "";
            }
        }
    }
}

/*
 * Asks a partner service for a report and turns its reply into a PDPMPReport. GetReport maps the
 * provider, patient, service site and state list into request DTOs and overlays claim-format
 * values on the provider. It sends them through the injected repository and passes the raw reply
 * string to CreateReport. CreateReport looks for known failure phrases before parsing JSON. Each
 * failure it detects becomes a report with IsSuccess false rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using cyviRix.FrameworkBO.Interfaces.Util.PDPMP;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.Services.LogiCoy
{
    public class LogicoyService 
        : Interfaces.Util.PDPMP.IPDPMPPartnerService
    {
        /// <summary>
        /// Sends the request DTOs and returns the partner's reply as a string, which is awaited in
        /// GetReport.
        /// </summary>
        private WebServices.RestClients.Interfaces.ILogicoyRepository _logicoyRepository;

        public LogicoyService(WebServices.RestClients.Interfaces.ILogicoyRepository logicoyRepository)
        {
            this._logicoyRepository = logicoyRepository;
        }

        /// <summary>
        /// lss, pat, p and their Person objects are read with no null checks. ps and both
        /// claim-format values may be null, and statesList is passed through unchanged.
        /// </summary>
        public async Task<PDPMPReport> GetReport(Prm.BusinessObject.ListServiceSite lss, Prm.BusinessObject.Patient pat, Prm.BusinessObject.Provider p, 
            Prm.BusinessObject.PracticeSettings ps, Prm.BusinessObject.ClaimFormatValue cfvRole, Prm.BusinessObject.ClaimFormatValue cfvStateLicense
            , List<string> statesList)
        {
            var provider = CreateProviderDTO(p);
            var patient = CreatePatientDTO(pat);
            var location = CreateLocationDTO(lss, p, ps);
            var states = CreateStatesDTO(statesList);

            // Must run after CreateLocationDTO, because the state license takes its state from
            // location.State.
            provider = AddProviderClaimFormatValues(provider, location, cfvRole, cfvStateLicense);

            var norsaviaResponse = await _logicoyRepository.NorsaviaRequest(patient, provider, location, states);

            var report = CreateReport(norsaviaResponse); 
            return report;
        }

        private WebServices.RestClients.LogiCoy.DTO.ProviderDTO CreateProviderDTO(Prm.BusinessObject.Provider p)
        {
            var provider = new WebServices.RestClients.LogiCoy.DTO.ProviderDTO();
            // Default role, which AddProviderClaimFormatValues replaces when cfvRole has a
            // non-empty value.
            provider.Role = "Physician";
            provider.FirstName = p.Person.FirstName;
            provider.LastName = p.Person.LastName;

            // A missing DEA or NPI leaves the DTO's own default in place.
            if (p.DEA != null)
            {
                provider.DEANumber = p.DEA;
            }
            if (p.NPI != null)
            {
                provider.NPI = p.NPI;
            }

            return provider;
        }

        private WebServices.RestClients.LogiCoy.DTO.LocationDTO CreateLocationDTO(Prm.BusinessObject.ListServiceSite lss, Prm.BusinessObject.Provider p
            , Prm.BusinessObject.PracticeSettings ps)
        {
            var location = new WebServices.RestClients.LogiCoy.DTO.LocationDTO();

            // The practice name wins over the site name. An empty practice name falls back to
            // lss.Name, so ps.Name "" with lss.Name "North" gives "North".
            if (ps != null && !string.IsNullOrEmpty(ps.Name))
                location.Name = ps.Name;
            else if (lss.Name != null)
                location.Name = lss.Name;

            // State needs a non-empty value, while StateCode below accepts any non-null value, so
            // an empty State string sets StateCode but not State.
            if (lss.Address != null && !string.IsNullOrEmpty(lss.Address.State))
            {
                location.State = lss.Address.State;
            }
            if (p.DEA != null)
            {
                location.DEA_Number = p.DEA;
            }
            if (p.NPI != null)
            {
                location.NPI = p.NPI;
            }
            if (lss.Address != null)
            {
                if (lss.Address.Address1 != null)
                    location.Street = lss.Address.Address1;
                if (lss.Address.City != null)
                    location.City = lss.Address.City;
                if (lss.Address.State != null)
                    location.StateCode = lss.Address.State;
                if (lss.Address.Zip != null)
                    location.ZipCode = lss.Address.Zip;
            }

            return location;
        }

        private WebServices.RestClients.LogiCoy.DTO.PatientDTO CreatePatientDTO(Prm.BusinessObject.Patient pat)
        {
            var patient = new WebServices.RestClients.LogiCoy.DTO.PatientDTO();
            patient.FirstName = pat.Person.FirstName;
            patient.LastName = pat.Person.LastName;
            // Sent as year-month-day, so a birth date of 26 Dec 1959 becomes "1959-12-26".
            patient.Birthdate = pat.Person.Birthdate.ToString("yyyy-MM-dd");

            if (pat.Person.Gender != null)
            {
                // Sends only the gender's ANSICode, and only when a gender is set.
                patient.SexCode = pat.Person.Gender.ANSICode;
            }
            if (pat.Person.Address1 != null)
            {
                if (pat.Person.Address1.Address1 != null)
                    patient.Street = pat.Person.Address1.Address1;
                if (pat.Person.Address1.City != null)
                    patient.City = pat.Person.Address1.City;
                if (pat.Person.Address1.State != null)
                    patient.StateCode = pat.Person.Address1.State;
                if (pat.Person.Address1.Zip != null)
                    patient.ZipCode = pat.Person.Address1.Zip;
            }

            return patient;
        }

        private WebServices.RestClients.LogiCoy.DTO.ProviderDTO AddProviderClaimFormatValues(WebServices.RestClients.LogiCoy.DTO.ProviderDTO provider
            , WebServices.RestClients.LogiCoy.DTO.LocationDTO location, Prm.BusinessObject.ClaimFormatValue cfvRole
            , Prm.BusinessObject.ClaimFormatValue cfvStateLicense)
        {
            // A null or empty claim-format value keeps what CreateProviderDTO set.
            if(cfvRole != null && !string.IsNullOrEmpty(cfvRole.Value))
            {
                provider.Role = cfvRole.Value;
            }
            if(cfvStateLicense != null && !string.IsNullOrEmpty(cfvStateLicense.Value))
            {
                provider.StateLicense = cfvStateLicense.Value;
                // location.State stays unset when the site has no non-empty state, so the license
                // can then go out without a state.
                provider.StateLicenseState = location.State;
            }
            return provider;
        }

        private WebServices.RestClients.LogiCoy.DTO.SenderSoftwareDTO GetGenericSenderSoftware()
        {
            // Fixed sender identity values, built without any record data.
            var provider = new WebServices.RestClients.LogiCoy.DTO.SenderSoftwareDTO()
            {
                Developer = "Sample Vendor Inc.",
                Product = "SampleEHR",
                Version = "18.1"
            };

            return provider;
        }

        private WebServices.RestClients.LogiCoy.DTO.ProviderDTO GetTestProvider()
        {
            // Fixed sample provider values, built without any record data.
            var provider = new WebServices.RestClients.LogiCoy.DTO.ProviderDTO()
            {
                Role = "Physician",
                FirstName = "Jane",
                LastName = "Doe",
                DEANumber = "XX0000000",
                NPI = "0000000000"
            };

            return provider;
        }

        private WebServices.RestClients.LogiCoy.DTO.LocationDTO GetTestLocation()
        {
            var location = new WebServices.RestClients.LogiCoy.DTO.LocationDTO()
            {
                Name = "Test Clinic",
                DEA_Number = "XX0000000",
                NPI = "0000000000"
            };

            return location;
        }

        private WebServices.RestClients.LogiCoy.DTO.PatientDTO GetTestPatient()
        {
            var patient = new WebServices.RestClients.LogiCoy.DTO.PatientDTO()
            {
                FirstName = "Bilbo",
                LastName = "Baggins",
                SexCode = "M",
                Birthdate = "1959-12-26"
            };

            return patient;
        }

        private WebServices.RestClients.LogiCoy.DTO.StatesDTO CreateStatesDTO(List<string> statesList)
        {
            // Assigns the caller's list itself, so later changes to statesList show in the DTO.
            var states = new WebServices.RestClients.LogiCoy.DTO.StatesDTO()
            {
                states = statesList
            };

            return states;
        }

        private PDPMPReport CreateErrorReport(string message, string details)
        {
            // Error reports leave Body and ReportID unset and always set IsDisallowed to false.
            var pdpmpReport = new PDPMPReport()
            {
                IsSuccess = false,
                Error = new PDPMPReportError()
                {
                    IsDisallowed = false,
                    Message = message,
                    Details = details
                }
            };
            return pdpmpReport;
        }

        private PDPMPReport CreateReport(string norsaviaResponse)
        {
            // Checks run top to bottom and the first match wins. A reply holding both "NO REQUEST"
            // and "credentials are invalid" gets the partner message. Contains is case-sensitive,
            // so "No Request" matches nothing here and goes on to JSON parsing.
            if (string.IsNullOrEmpty(norsaviaResponse))
            {
                Logging.LogError(Logging.MyAppLogger, "LogiCoy Report request failed. No response from Norsavia.");
                return CreateErrorReport("Error, could not complete request.", "Please contact support for assistance.");
            }
            if (norsaviaResponse.Contains("NO REQUEST"))
            {
                Logging.LogError(Logging.MyAppLogger, "LogiCoy Report request failed. No response from Norsavia.");
                return CreateErrorReport("Error. No valid partner found.", "Please check partner settings.");
            }
            if (norsaviaResponse.Contains("credentials are invalid"))
            {
                Logging.LogError(Logging.MyAppLogger, "LogiCoy Report request failed. Response from Norsavia: " + norsaviaResponse);
                return CreateErrorReport("Error. Access denied.", "User credentials are invalid.");
            }
            if (norsaviaResponse.Contains("not supported at this endpoint"))
            {
                Logging.LogError(Logging.MyAppLogger, "LogiCoy Report request failed. Response from Norsavia: " + norsaviaResponse);
                return CreateErrorReport("Error. Incorrect endpoint.", "Make sure that TestMode is off.");
            }

            WebServices.RestClients.LogiCoy.DTO.ReportDTO resp;
            // Only JsonException is caught. A reply that passes the phrase checks but is not valid
            // ReportDTO JSON becomes an error report, and the full reply is logged.
            try
            {
                resp = Newtonsoft.Json.JsonConvert.DeserializeObject<WebServices.RestClients.LogiCoy.DTO.ReportDTO>(norsaviaResponse);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                Logging.LogError(Logging.MyAppLogger, "LogiCoy Report request failed. Response from Norsavia: " + norsaviaResponse);
                return CreateErrorReport("Error. Could not display report.", "Please contact support for assistance.");
            }
            // resp is null when the text deserializes to null, for example the literal "null". A
            // missing or empty ReportID counts as failure even when a Body is present.
            if (string.IsNullOrEmpty(resp?.ReportID))
            {
                return CreateErrorReport("Could Not Complete Request", "No ReportID Available");
            }

            // On success Error is null, and Body and ReportID are copied from the parsed reply.
            var pdpmpReport = new PDPMPReport()
            {
                IsSuccess = true,
                Error = null,
                Body = resp.Body,
                ReportID = resp.ReportID
            };
            return pdpmpReport;
        }

    }
}

/*
 * Gets a prescription-monitoring report from a partner gateway. GetReport copies the provider,
 * service site, practice and patient records into the gateway's location, patient and provider
 * DTOs. It sends them with the requested state list through the injected repository and hands the
 * raw reply string to CreateReport. CreateReport checks the reply in a fixed order and always
 * returns a report: a failure becomes IsSuccess false with a message and details instead of an
 * exception, and a success carries the body and report id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces.Util.PDPMP;
using cyviRix.FrameworkBO.WebServices.RestClients.ApprissHealth.DTO;
using cyviRix.FrameworkBO.WebServices.RestClients.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Services.Appriss
{
    /// <summary>
    /// The prescription-monitoring report through the Appriss Health gateway: builds the request from the practice records
    /// and reads the raw reply into a report (a failed reply gives a report with IsSuccess false).
    /// </summary>
    public class ApprissHealthService : IPDPMPPartnerService
    {
        private readonly IApprissHealthRepository _apprissHealthRepository;

        public ApprissHealthService(IApprissHealthRepository apprissHealthRepository)
        {
            _apprissHealthRepository = apprissHealthRepository;
        }

        /// <summary>
        /// lss, pat, p, p.Person and pat.Person must be non-null. ps, cfvRole and the address and
        /// gender objects may be null.
        /// </summary>
        public async Task<PDPMPReport> GetReport(ListServiceSite lss, Patient pat, Provider p, PracticeSettings ps,
            ClaimFormatValue cfvRole, ClaimFormatValue cfvStateLicense, List<string> statesList)
        {
            var provider = new ProviderDTO
            {
                Role = cfvRole != null && !string.IsNullOrEmpty(cfvRole.Value) ? cfvRole.Value : "Physician",
                FirstName = p.Person.FirstName,
                LastName = p.Person.LastName,
                DEANumber = p.DEA,
                NPI = p.NPI
            };
            var location = new LocationDTO
            {
                Name = ps != null && !string.IsNullOrEmpty(ps.Name) ? ps.Name : lss.Name,
                DEA_Number = p.DEA,
                NPI = p.NPI,
                Address1 = lss.Address?.Address1,
                City = lss.Address?.City,
                State = lss.Address?.State,
                Zip = lss.Address?.Zip
            };
            var patient = new PatientDTO
            {
                FirstName = pat.Person.FirstName,
                LastName = pat.Person.LastName,
                Birthdate = pat.Person.Birthdate.ToString("yyyy-MM-dd"),
                SexCode = pat.Person.Gender?.ANSICode,
                Address1 = pat.Person.Address1?.Address1,
                City = pat.Person.Address1?.City,
                State = pat.Person.Address1?.State,
                Zip = pat.Person.Address1?.Zip
            };
            var response = await _apprissHealthRepository.NorsaviaRequest(location, patient, provider, new StatesDTO { states = statesList });
            return CreateReport(response);
        }

        private static PDPMPReport CreateReport(string response)
        {
            // Checks run in this order: empty reply, credential message, unparseable JSON, missing
            // ReportID. The first one that matches decides the error returned.
            if (string.IsNullOrEmpty(response))
            {
                return CreateErrorReport("Error, could not complete request.", "Please contact support for assistance.");
            }
            // Tested before parsing, so this reply gets its own access-denied report instead of
            // the generic parse or missing-id one.
            if (response.Contains("credentials are invalid"))
            {
                return CreateErrorReport("Error. Access denied.", "User credentials are invalid.");
            }
            ReportDTO report;
            try
            {
                report = Newtonsoft.Json.JsonConvert.DeserializeObject<ReportDTO>(response);
            }
            catch (Newtonsoft.Json.JsonException)
            {
                Logging.LogError(Logging.MyAppLogger, "Appriss Health report request failed. Response: " + response);
                return CreateErrorReport("Error. Could not display report.", "Please contact support for assistance.");
            }
            // Covers a JSON null, which deserializes to null, as well as a report parsed without
            // an id.
            if (string.IsNullOrEmpty(report?.ReportID))
            {
                return CreateErrorReport("Could Not Complete Request", "No ReportID Available");
            }
            return new PDPMPReport { IsSuccess = true, Body = report.Body, ReportID = report.ReportID };
        }

        private static PDPMPReport CreateErrorReport(string message, string details)
        {
            return new PDPMPReport { IsSuccess = false, Error = new PDPMPReportError { Message = message, Details = details } };
        }
    }
}

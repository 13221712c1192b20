/*
 * Builds a problem-list request for a visit's patient, sends it to an external IPL HTTP endpoint
 * and returns the deserialized categorization result. GetIPLCategorizeAsync resolves the visit and
 * loads its diagnosis-history rows, and GetIPLCategorize then builds the body, attaches the
 * endpoint URL chosen by the integration partner's test or production mode and adds a Basic token
 * before IplApiCall posts it. The RequestMode value decides three things along this path: which
 * rows are sent, the body's Clean flag and the URL path.
 */
#region

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using AppService.Core.Models.IMO.ImoProblem.Results;
using AppService.Core.Models.Users;
using AppService.Core.Services.Users;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.IMO;
using Newtonsoft.Json;
using Neo.Core;
using Neo.Extensions;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using RequestMode = FrameworkBO.Server.Interfaces.IMO.RequestMode;

#endregion

namespace FrameworkBO.Server.IMO.IPL
{
    public class ImoIplService : IImoIplService
    {
        private readonly ICurrentUserContext _currentUserContext;

        private string _imoIplTestUrlXMLParameterName = "IMO.IPL.URL - Test";
        private string _imoIplProdUrlXMLParameterName = "IMO.IPL.URL - Production";

        public ImoIplService(ICurrentUserContext currentUserContext)
        {
            _currentUserContext = currentUserContext;
        }

        /// <summary>
        /// Both an unparsable id and an unknown visit raise the same ArgumentException, so callers
        /// cannot tell the two cases apart.
        /// </summary>
        public async Task<CommandResult<ImoIplCategorizeDto>> GetIPLCategorizeAsync(ObjectContext objectContext,
            string visitId,
            RequestMode requestMode = RequestMode.Categorize)
        {
            if (!Guid.TryParse(visitId, out var visitIdGuid))
                throw new ArgumentException("Visit not found");

            var visit = objectContext.GetObject<Visit>(visitIdGuid);
            if (visit == null)
                throw new ArgumentException("Visit not found");

            var ppdhList = GetAllPatientProblemDiagnosisHistoryList(objectContext, visit);

            return await GetIPLCategorize(objectContext, visitIdGuid, visit.PatientUid, ppdhList,
                _currentUserContext.CurrentUser, requestMode);
        }


        /// <summary>
        /// Any failure is rethrown as an ArgumentException whose message carries the original text,
        /// including a connection error, a non-success status or bad JSON, so the returned result
        /// is only ever Success.
        /// </summary>
        public async Task<CommandResult<ImoIplCategorizeDto>> IplApiCall(
            IPLRequestBody requestBody,
            string token)
        {
            var client = new HttpClient();
            var request = new HttpRequestMessage(
                HttpMethod.Post,
                new Uri(requestBody.IPLURLContent.URLRequest));

            var content = new StringContent(
                JsonConvert.SerializeObject(requestBody),
                System.Text.Encoding.UTF8,
                "application/json");
            request.Content = content;
            request.Headers.Add("Accept", "application/json");
            request.Headers.Add("ContentType", "application/x-www-form-urlencoded");
            request.Headers.Authorization = new AuthenticationHeaderValue(
                "Basic",
                token);

            try
            {
                var response = await client.SendAsync(request);
                // Turns a non-2xx status into an exception, which the catch below rewraps.
                response.EnsureSuccessStatusCode();
                var responseString = await response.Content.ReadAsStringAsync();
                var resultDto = JsonConvert.DeserializeObject<ImoIplCategorizeDto>(responseString);
                return CommandResult.Success(resultDto);
            }
            catch (Exception e)
            {
                throw new ArgumentException("IMO IPL call error " + e.Message);
            }
        }

        /// <summary>
        /// When no integration partner row exists, only IntegrationParterNotSet is set and
        /// URLRequest stays unassigned; otherwise the partner's TestMode picks the test or
        /// production parameter and its Inactive flag is copied for the caller to check.
        /// </summary>
        public IPLRequestURL GetIPLUrl(ObjectContext objectContext)
        {
            var iplRequestUrl = new IPLRequestURL();

            var integrationPartner = GetIntegrationPartner(objectContext);

            if (integrationPartner == null)
            {
                iplRequestUrl.IntegrationParterNotSet = true;
                return iplRequestUrl;
            }

            iplRequestUrl.IntegrationParterInactive = integrationPartner.Inactive;
            if (integrationPartner.TestMode)
            {
                iplRequestUrl.URLRequest =
                    ListProductParameter.GetParameterValue<string>(objectContext, _imoIplTestUrlXMLParameterName);
            }
            else
            {
                iplRequestUrl.URLRequest =
                    ListProductParameter.GetParameterValue<string>(objectContext, _imoIplProdUrlXMLParameterName);
            }

            return iplRequestUrl;
        }


        /// <summary>
        /// Joins the two parameter values as "id:secret", encodes them as ASCII and Base64-encodes
        /// the bytes, which is the form HTTP Basic authorization expects.
        /// </summary>
        public string GetIPLToken(ObjectContext objectContext, string parameterUserName, string parameterSecretName)
        {
            var clientId =
                ListProductParameter.GetParameterValue<string>(objectContext, parameterUserName);
            var clientSecret =
                ListProductParameter.GetParameterValue<string>(objectContext, parameterSecretName);
            var plainText = clientId + ":" + clientSecret;
            var plainTextBytes = System.Text.Encoding.ASCII.GetBytes(plainText);
            var convertedBase64String = Convert.ToBase64String(plainTextBytes);

            return convertedBase64String;
        }

        public IPLRequestBody CreateIPLRequestBody(ObjectContext objectContext, string visitId,
            CurrentUser CurrentUser)
        {
            if (!Guid.TryParse(visitId, out var visitIdGuid))
                throw new ArgumentException("Visit not found");

            var visit = objectContext.GetObject<Visit>(visitIdGuid);
            if (visit == null)
                throw new ArgumentException("Visit not found");

            var ppdhList = GetAllPatientProblemDiagnosisHistoryList(objectContext, visit);

            return CreateIPLRequestBody(objectContext, visitIdGuid, visit.PatientUid, CurrentUser, ppdhList);
        }

        /// <summary>
        /// Selects the patient's current history rows that are not patient problems and whose
        /// problem status is active; the visit is used only for its PatientUid.
        /// </summary>
        private IEntityObjectList<PatientProblemDiagnosisHistory>
            GetAllPatientProblemDiagnosisHistoryList(ObjectContext objectContext, Visit visit)
        {
            return new PatientProblemDiagnosisHistoryFactory(objectContext).Find(
                "PatientUid = {0} AND IsCurrentHistoryRow = {1} AND IsPatientProblem = {2} " +
                "AND ProblemStatus.ActiveStatus = {3}", visit.PatientUid, true, false, true);
        }

        /// <summary>
        /// Each problem's Code is the history row's Uid, so results that come back can be matched
        /// to local rows.
        /// </summary>
        public IPLRequestBody CreateIPLRequestBody(
            ObjectContext objectContext,
            Guid visitId,
            Guid patientId,
            CurrentUser CurrentUser,
            IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList,
            RequestMode requestMode = RequestMode.Categorize)
        {
            var patient = objectContext.GetObject<Patient>(patientId);

            var iplProblems = new List<IPLRequestProblems>();

            var iplProperties = new IPLRequestProperties
            {
                ClientApp = PrescribeService.eRxApplicationName,
                ClientAppVersion = PrescribeService.eRxAppVersion,
                UserId = CurrentUser.UserId.ToString(),
                SiteId = CurrentUser.ClientId,
                PatientId = patientId.ToString(),
                EncounterId = visitId.ToString()
            };

            // Age and Sex are sent only when the patient has an age and the gender code is exactly
            // "M" or "F"; for any other gender both properties are left out.
            if (patient?.Age != null)
            {
                if (patient.Person.Gender?.ANSICode == "M" ||
                    patient.Person.Gender?.ANSICode == "F")
                {
                    iplProperties.Age = GetIplAgeFormat(patient.Age);
                    iplProperties.Sex = patient.Person.Gender.ANSICode;
                }
            }

            foreach (var item in ppdhList)
            {
                // Inactive rows are skipped in every mode except Sanitize, which sends all rows
                // the query returned.
                if (!item.IsActive && (requestMode != RequestMode.Sanitize)) continue;
                
                var p = new IPLRequestProblems();
                p.Code = item.PatientProblemDiagnosisHistoryUid.ToString();
                p.FreeText = item.CodeDescription;
                if (item.LexicalCodeNull != null)
                {
                    p.ImoLexicalId = item.LexicalCodeNull.ToString();
                }

                // OnsetDate and EntryDate are filled only when the underlying property is
                // non-null, and they use the current culture's short date format.
                if (item.GetProperty("OnsetDate") != null)
                {
                    p.OnsetDate = item.OnsetDate.ToShortDateString();
                }

                if (item.GetProperty("ActiveDate") != null)
                {
                    p.EntryDate = item.ActiveDate.ToShortDateString();
                }

                iplProblems.Add(p);
            }

            // Clean is true for the Clean and Categorize modes and false for Sanitize and any
            // other mode.
            var requestBody = new IPLRequestBody
            {
                Clean = (requestMode == RequestMode.Clean || requestMode == RequestMode.Categorize),
                Properties = iplProperties,
                Problems = iplProblems.ToArray()
            };

            return requestBody;
        }


        /// <summary>
        /// The URL is resolved and, in Clean mode, rewritten before the inactive check, so a
        /// failure in building the URL surfaces before the inactive error.
        /// </summary>
        public Task<CommandResult<ImoIplCategorizeDto>> GetIPLCategorize(
            ObjectContext objectContext,
            Guid visitId,
            Guid patientId,
            IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList,
            CurrentUser user,
            RequestMode requestMode = RequestMode.Categorize)
        {
            var body = CreateIPLRequestBody(objectContext, visitId, patientId, user, ppdhList, requestMode);
            var iplURLContent = GetIPLUrl(objectContext);
            if (requestMode == RequestMode.Clean)
            {
                // Clean mode reuses the configured categorize URL by swapping that word in its
                // text; for example, a path ending in "/categorize" becomes one ending in
                // "/clean".
                iplURLContent.URLRequest = iplURLContent.URLRequest.Replace("categorize", "clean");
            }

            body.IPLURLContent = iplURLContent;
            // An inactive partner stops the request before the token is read or any HTTP call is
            // made.
            if (body.IPLURLContent.IntegrationParterInactive)
            {
                throw new ArgumentException("IMO IPL integration not active");
            }

            var token = GetIPLToken(objectContext,
                "Imo.Product.ProblemProfessional.ApiKey",
                "Imo.Product.ProblemProfessional.ApiKeySecret");
            return IplApiCall(body, token);
        }

        private ListIntegrationPartner GetIntegrationPartner(ObjectContext objectContext)
        {
            return objectContext.GetObjectFromTable<ListIntegrationPartner>(SystemGuid.ListIntegrationPartnerIMOIPLUid);
        }

        /// <summary>
        /// Removes the "Years" suffix and parses what is left, letting int.TryParse ignore
        /// surrounding spaces; for example, "45 Years" gives "45", "95 Years" is capped to "89",
        /// and text such as "6 Months" fails to parse and gives "0".
        /// </summary>
        private string GetIplAgeFormat(string age)
        {
            var ageNum = "0";
            age = age.Replace("Years", "");
            if (int.TryParse(age, out var year))
            {
                ageNum = year > 89 ? "89" : year.ToString();
            }

            return ageNum;
        }
    }
}

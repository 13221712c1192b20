/*
 * Declares HTTP calls to a patient responsibility estimator partner. It posts a session and
 * fetches an estimate as JSON, HTML or PDF, each call taking an access token. It also creates HTTP
 * clients and reads two kinds of credentials.
 */
using System;
using AppService.Caching.InMemory;
using AppService.Core.Http;
using AppService.Core.Models.PatientResponsibilityEstimator.Partner;
using AppService.Frameworks.Validation;
using Newtonsoft.Json;
using Neo.Core;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using System.IO;
using System.Xml.Serialization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using cyviRix.FrameworkBO.Interfaces;
using FrameworkBO.Server.PatientResponsibilityEstimator;

namespace FrameworkBO.Server.Interfaces.PatientResponsibilityEstimator
{
    public interface IPatientResponsibilityEstimatorApiRepository
    {
        System.Threading.Tasks.Task<CommandResult<PostSessionResponse>> PostSession(string accessToken, PostSessionRequest request);
        System.Threading.Tasks.Task<CommandResult<GetEstimateJsonResponse>> GetEstimateJson(string accessToken, GetEstimateRequest request);
        System.Threading.Tasks.Task<CommandResult<GetEstimateHtmlResponse>> GetEstimateHtml(string accessToken, GetEstimateRequest request);
        System.Threading.Tasks.Task<CommandResult<GetEstimatePdfResponse>> GetEstimatePdf(string accessToken, GetEstimateRequest request);
        /// <summary>
        /// A general form of the three typed getters. type names the format, and getAsByteArray
        /// asks for the content as bytes, of the kind ConvertContentToByteAray returns.
        /// </summary>
        System.Threading.Tasks.Task<CommandResult<GetEstimateResponse>> GetEstimate(string accessToken, GetEstimateRequest request, string type, bool getAsByteArray);
        System.Threading.Tasks.Task<byte[]> ConvertContentToByteAray(HttpContent httpContent);
        HttpClient GetClient();
        HttpClient CreatePatientResponsibilityEstimatorClient();
        /// <summary>
        /// The two credential readers return separate types, EmedixPRECredentials and
        /// EmedixCredentials.
        /// </summary>
        EmedixPRECredentials GetEmedixPRECredentials();
        EmedixCredentials GetEmedixCredentials();
    }
}

/*
 * Declares the estimator workflow offered to callers: a license check, gathering details, creating
 * a session, getting an estimate as JSON, HTML or PDF, and attaching an estimate PDF to a patient.
 * None of these methods take an access token, unlike the API repository.
 * GetAndAttachEstimatePdfToPatient fetches and attaches in one async call.
 * AttachEstimatePdfToPatient instead takes PDF bytes and a file name the caller already has.
 */
using AppService.Core.Models.PatientResponsibilityEstimate.Service;
using AppService.Core.Models.PatientResponsibilityEstimator.Controller;
using AppService.Core.Models.PatientResponsibilityEstimator.Partner;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Services.License.Interfaces;
using cyviRix.FrameworkBO.Services.License.Models;
using cyviRix.FrameworkBO.Util.Survey;
using log4net;
using Neo.Core;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Server.PatientResponsibilityEstimator;

namespace FrameworkBO.Server.Interfaces.PatientResponsibilityEstimator
{
    public interface IPatientResponsibilityEstimatorService
    {
        bool IsLicenced();
        CommandResult<GetGatherDetailsResponse> GetGatherDetails(GetGatherDetailsRequest request);
        Task<CommandResult<CreateSessionResponse>> CreateSession(CreateSessionRequest request);
        Task<CommandResult<GetEstimateJsonResponse>> GetEstimateJson(GetEstimateRequest request);
        Task<CommandResult<GetEstimateHtmlResponse>> GetEstimateHtml(GetEstimateRequest request);
        Task<CommandResult<GetEstimatePdfResponse>> GetEstimatePdf(GetEstimateRequest request);
        Task<CommandResult<AttachEstimatePdfToPatientResponse>> GetAndAttachEstimatePdfToPatient(AttachEstimatePdfToPatientRequest request);
        AttachEstimatePdfToPatientResponse AttachEstimatePdfToPatient(Guid patientUid, byte[] pdf, string fileName);
        string GenerateEstimateFileName(GetEstimateJsonResponse jsonResponse);
        /// <summary>
        /// This overload takes the date and time to use explicitly. The other overload takes only
        /// the JSON response.
        /// </summary>
        string GenerateEstimateFileName(GetEstimateJsonResponse jsonResponse, DateTime useThisDateTime);
        EmedixCredentials GetEmedixCredentials();
    }
}

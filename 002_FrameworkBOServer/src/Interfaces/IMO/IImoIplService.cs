/*
 * Declares calls to the IMO IPL service for a visit. It builds the request URL, token and body
 * from an ObjectContext and user, posts the body with a token, and returns an ImoIplCategorizeDto
 * wrapped in a CommandResult. Every categorize entry point takes a RequestMode that defaults to
 * Categorize.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using AppService.Core.Models.IMO.ImoProblem.Results;
using AppService.Core.Models.Users;
using AppService.Core.Services.Users;
using AppService.Frameworks.Validation;
using Newtonsoft.Json;
using Neo.Core;
using Neo.Extensions;
using cyviRix.FrameworkBO;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using RequestMode = FrameworkBO.Server.Interfaces.IMO.RequestMode;
using FrameworkBO.Server.IMO.IPL;

namespace FrameworkBO.Server.Interfaces.IMO
{
    public interface IImoIplService
    {
        /// <summary>
        /// Takes the visit id as a string. GetIPLCategorize instead takes Guid visit and patient
        /// ids and the PatientProblemDiagnosisHistory list explicitly.
        /// </summary>
        Task<CommandResult<ImoIplCategorizeDto>> GetIPLCategorizeAsync(ObjectContext objectContext, string visitId, RequestMode requestMode = RequestMode.Categorize);
        /// <summary>
        /// Needs a request body and token that already exist, for example from CreateIPLRequestBody
        /// and GetIPLToken.
        /// </summary>
        Task<CommandResult<ImoIplCategorizeDto>> IplApiCall( IPLRequestBody requestBody, string token);
        IPLRequestURL GetIPLUrl(ObjectContext objectContext);
        /// <summary>
        /// Takes the names of the user and secret parameters to look up, not their values.
        /// </summary>
        string GetIPLToken(ObjectContext objectContext, string parameterUserName, string parameterSecretName);
        IPLRequestBody CreateIPLRequestBody(ObjectContext objectContext, string visitId, CurrentUser CurrentUser);
        /// <summary>
        /// This overload takes Guid ids and the problem/diagnosis history list directly. It has the
        /// same RequestMode default as the categorize calls.
        /// </summary>
        IPLRequestBody CreateIPLRequestBody( ObjectContext objectContext, Guid visitId, Guid patientId, CurrentUser CurrentUser, IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList, RequestMode requestMode = RequestMode.Categorize);
        Task<CommandResult<ImoIplCategorizeDto>> GetIPLCategorize( ObjectContext objectContext, Guid visitId, Guid patientId, IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList, CurrentUser user, RequestMode requestMode = RequestMode.Categorize);
    }
}

/*
 * Contract for a terminology service. It creates and reads sessions, calls an echo endpoint and
 * derives a Version from the reply. It returns the terms of a session and maps terminology types
 * into ImoTermDto. The network calls are async and wrap their answers in CommandResult; the
 * mapping and version calls are synchronous and take data already fetched.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using AppService.Caching.InMemory;
using AppService.Core.Exceptions;
using AppService.Core.Models.IMO.Error.Results;
using AppService.Core.Models.IMO.ImoProblem.Results;
using AppService.Core.Models.Users;
using AppService.Core.Services.Users;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using FrameworkBO.Server.Interfaces.Security;
using FrameworkBO.Server.Interfaces.Versions;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Interfaces.Caching;
using cyviRix.FrameworkBO.WebServices.RestClients;
using cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.Terminology;
using cyviRix.Prm.BusinessObject;
using log4net;
using Microsoft.Extensions.Caching.Memory;
using Neo;
using Neo.Core;
using FrameworkBO.Server.Interfaces.UserSettings;
using FrameworkBO.Server.Terminology;

namespace FrameworkBO.Server.Interfaces.Terminology
{
    public interface ITerminologyService
    {
        Task<CommandResult<PRM_SessionResponse>> CreateSession(SessionRequest sessionRequest);
        Task<CommandResult<SessionResult>> GetSession(Guid sessionToken);
        /// <summary>
        /// Takes an EchoResponse such as the one GetEcho returns inside its CommandResult, so a
        /// version check needs the echo call first.
        /// </summary>
        Version GetVersion(EchoResponse apiInfo);
        Task<CommandResult<EchoResponse>> GetEcho();
        Task<CommandResult<IEnumerable<ImoTermDto>>> GetSessionTerms(Guid sessionToken);
        /// <summary>
        /// These mappings match the shapes of session data: a SessionResult to a term list, a
        /// CodeableConcept to one term, and a Coding to a diagnosis.
        /// </summary>
        IEnumerable<ImoTermDto> MapToTermList(SessionResult sessionResult);
        ImoTermDto MapToTermDto(CodeableConcept codeableConcept);
        /// <summary>
        /// Every parameter after coding is optional and defaults to null, so a call with only the
        /// Coding leaves all overrides unset.
        /// </summary>
        ImoTermDto.ImoDiagnosisDto MapToDiagnosisDto(Coding coding, string descriptionOverride = null, string icd9CodeOverride = null, string snomedCodeOverride = null, string primaryLexicalCode = null, string primaryLexicalDescription = null, string parentLexicalCode = null);
    }
}

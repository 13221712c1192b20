/*
 * Declares registering a person with the identity service under several roles: facility user,
 * portal user, FHIR PRM user, external FHIR PRM user, FHIR patient, patient and user. Each role
 * returns a PersonIdentityRegistrationResponseDto in a CommandResult, keyed by person id. The
 * service also reads a person's identity, stores and reads portal data confirmation, checks the
 * FHIR license, and gets revoke and reset URLs.
 */
using log4net;
using System;
using System.Threading.Tasks;
using AppService.Core.Models.Identity;
using AppService.Core.Models.Security;
using AppService.Frameworks.Validation;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using FrameworkBO.Server.Identity;

namespace FrameworkBO.Server.Interfaces.Identity
{
    public interface IFhirPersonRegistrationService
    {
        Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterFacilityUser(ObjectContext objectContext, Guid personId, bool isPRMUser);
        Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterPatientPortalUser(ObjectContext objectContext, Guid personId, bool isPatient);
        Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterFhirPrmUser(ObjectContext objectContext, Guid personId);
        Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterExternalFhirPrmUser(ObjectContext objectContext, Guid personId);
        bool IsLicensedForFhir();
        Task<CommandResult<string>> GetFhirUserRevokeUrl();
        /// <summary>
        /// Identity reads come in two forms, keyed by the identity subject id here or by person id
        /// in GetPersonIdentity. Both need a RelPersonIdentitySubject.Types value to choose which
        /// relationship to read.
        /// </summary>
        Task<PersonIdentityResponseDto> GetPersonIdentityFromSubjectId(IObjectContextAsync objectContext, Guid subjectId, RelPersonIdentitySubject.Types type);
        Task<PersonIdentityResponseDto> GetPersonIdentity(IObjectContextAsync objectContext, Guid personId, RelPersonIdentitySubject.Types type);
        Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterFhirPatient(ObjectContext objectContext, Guid personId);
        Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterPatient(ObjectContext objectContext, Guid personId);
        Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterUser(ObjectContext objectContext, Guid personId);
        /// <summary>
        /// Reports success as a bool, while IPersonIdentityService.SavePersonConfirmedData returns
        /// no value.
        /// </summary>
        Task<bool> SavePersonConfirmedData(IObjectContextAsync objectContext, PortalUserDataComfirmationDto userData);
        Task<PortalUserDataComfirmationDto> GetPersonConfirmationData(IObjectContextAsync objectContext, Guid id);
        /// <summary>
        /// Takes a personId, whereas GetFhirUserRevokeUrl takes no arguments.
        /// </summary>
        Task<CommandResult<string>> GetFhirUserReset(Guid personId);
    }
}

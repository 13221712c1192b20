/*
 * Declares operations linking a person to an identity. It reads identities by person id or subject
 * id, and builds the registration DTO a person needs for each role: FHIR patient, FHIR person,
 * FHIR practitioner, patient and user. It also saves the person-to-identity link after a
 * registration and stores and reads portal data confirmation. CreatePersonIdentityRegistrationDto
 * builds that DTO directly from a Person object.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AppService.Core.Models.Identity;
using AutoMapper;
using AppService.Frameworks.Core.Mappers;
using AppService.Frameworks.Validation;
using AppService.Core.Models.Security;
using AppService.Core.Services.Users;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using log4net;
using FrameworkBO.Server.Identity;

namespace FrameworkBO.Server.Interfaces.Identity
{
    public interface IPersonIdentityService
    {
        Task<PersonIdentityResponseDto> GetPersonIdentity(IObjectContextAsync objectContext, Guid personId, RelPersonIdentitySubjectBase.Types type);
        Task<PersonIdentityResponseDto> GetPersonIdentityFromSubjectId(IObjectContextAsync objectContext, Guid subjectId, RelPersonIdentitySubjectBase.Types type);
        Task<CommandResult<PersonIdentityRegistrationDto>> GetFhirPatientIdentityRegistrationRequirements(IObjectContextAsync objectContext, Guid personId);
        Task<CommandResult<PersonIdentityRegistrationDto>> GetFhirPersonIdentityRegistrationRequirements(IObjectContextAsync objectContext, Guid personId);
        Task<CommandResult<PersonIdentityRegistrationDto>> GetFhirPractitionerIdentityRegistrationRequirements(IObjectContextAsync objectContext, Guid personId);
        Task<CommandResult<PersonIdentityRegistrationDto>> GetPatientIdentityRegistrationRequirements(IObjectContextAsync objectContext, Guid personId);
        Task<CommandResult<PersonIdentityRegistrationDto>> GetUserIdentityRegistrationRequirements(IObjectContextAsync objectContext, Guid personId);
        /// <summary>
        /// Takes a synchronous ObjectContext, unlike the async readers. It records the link from
        /// the UsersRegistrationResponseDto of a registration call, tagged with the relationship
        /// type.
        /// </summary>
        Task SavePersonToIdentityRelationship(Neo.Core.ObjectContext objectContext, Guid personId, cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO.UsersRegistrationResponseDto responseDto, RelPersonIdentitySubjectBase.Types type);
        Task<PortalUserDataComfirmationDto> GetPersonConfirmationData(IObjectContextAsync objectContext, Guid id);
        Task SavePersonConfirmedData(IObjectContextAsync objectContext, PortalUserDataComfirmationDto userData);
        PersonIdentityRegistrationDto CreatePersonIdentityRegistrationDto(Person person);
    }
}

/*
 * Registers people with an external identity service and records the resulting link against the
 * local person. Public entry points pick a path from two inputs: whether the facility holds a FHIR
 * licence, and whether the person is a patient, a PRM user or a licensed healthcare professional.
 * Each worker method follows the same sequence. It gets an access token, fetches registration
 * requirements, posts the registration, saves the person-to-identity relationship, and builds a
 * response that pairs the service's verification message and URL with the challenge question and
 * answer. Failures from any step are returned at once and skip all later steps. The class also
 * exposes identity lookups and builds revoke and 2FA-reset URLs from the "IdentityApi.BaseUrl"
 * product parameter.
 */
using log4net;

using System;
using System.Threading.Tasks;

using AppService.Core.Models.Identity;
using AppService.Core.Models.Security;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.Interfaces.Identity;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.Identity
{
    /// <summary>
    /// Holds no mutable state of its own, since every field is assigned once in the constructor, so
    /// one instance can serve many calls; any shared state lives in the injected services.
    /// </summary>
    public class FhirPersonRegistrationService : IFhirPersonRegistrationService
    {
        /// <summary>
        /// Message returned, with code 401, by every FHIR registration method when the licence
        /// check fails.
        /// </summary>
        public const string NOT_LICENSED_MESSAGE = "This facility is not licened to use FHIR applications";


        /// <summary>
        /// Logger used for debug traces of successful registrations and for errors when saving
        /// confirmation data.
        /// </summary>
        private readonly ILog _log = Logging.GetLogger("FrameworkBO.Server.Identity.FhirPersonRegistrationService");
        private readonly IFhirRegistrationService _fhirRegistrationService;
        private readonly IProductParameterRepository _productParameterRepository;
        private readonly IIdentityService _identityService;
        private readonly IPersonIdentityService _personIdentityService;

        /// <summary>
        /// All four collaborators are injected and stored without null checks, so a missing
        /// dependency only surfaces when a method first uses it.
        /// </summary>
        public FhirPersonRegistrationService(
            IIdentityService identityService,
            IPersonIdentityService personIdentityService,
            IProductParameterRepository productParameterRepository,
            IFhirRegistrationService fhirRegistrationService)
        {
            this._identityService = identityService;
            this._personIdentityService = personIdentityService;
            this._productParameterRepository = productParameterRepository;
            this._fhirRegistrationService = fhirRegistrationService;
        }

        /// <summary>
        /// Picks a registration path for a facility user. With a FHIR licence, PRM users go through
        /// the role-based FHIR path and other users through the external FHIR path. Without a
        /// licence, every user goes through the plain identity registration. Returns whatever the
        /// chosen path returns, success or failure.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterFacilityUser(ObjectContext objectContext, Guid personId, bool isPRMUser)
        {
            CommandResult<PersonIdentityRegistrationResponseDto> registerResult = null;

            // The chosen FHIR methods check the licence again on their own, so a licence change
            // between the two checks yields the not-licensed failure instead of a non-FHIR
            // registration.
            if (this.IsLicensedForFhir())
            {
                if (isPRMUser)
                {
                    registerResult = await this.RegisterFhirPrmUser(objectContext, personId);
                }
                else
                {
                    registerResult = await this.RegisterExternalFhirPrmUser(objectContext, personId);
                }
            }
            else
            {
                // The non-FHIR path ignores isPRMUser, so PRM and non-PRM users are registered the
                // same way.
                registerResult = await this.RegisterUser(objectContext, personId);
            }

            return registerResult;
        }

        /// <summary>
        /// Portal entry point: patients get a patient registration, and everyone else gets a user
        /// registration, each in its FHIR or non-FHIR form depending on the licence.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterPatientPortalUser(ObjectContext objectContext, Guid personId, bool isPatient)
        {
            // The licence is read once here so both branches decide on the same value within this
            // call.
            bool isLicensedForFhir = this.IsLicensedForFhir();

            CommandResult<PersonIdentityRegistrationResponseDto> registerResult = null;

            if (isPatient)
            {
                if (isLicensedForFhir)
                {
                    registerResult = await this.RegisterFhirPatient(objectContext, personId);
                }
                else
                {
                    registerResult = await this.RegisterPatient(objectContext, personId);
                }
            }
            else
            {
                // Non-patients with a licence use the same external FHIR path as non-PRM facility
                // users in RegisterFacilityUser.
                if (isLicensedForFhir)
                {
                    registerResult = await this.RegisterExternalFhirPrmUser(objectContext, personId);
                }
                else
                {
                    registerResult = await this.RegisterUser(objectContext, personId);
                }
            }

            return registerResult;
        }

        /// <summary>
        /// Loads the PRM user by person id and sends licensed healthcare professionals to
        /// practitioner registration and everyone else to person registration. The licence is not
        /// checked here, but both targets check it and return the not-licensed failure themselves.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterFhirPrmUser(ObjectContext objectContext, Guid personId)
        {
            // The factory works inside the caller's object context, so the lookup sees that
            // context's data.
            UserPRMFactory factory = new UserPRMFactory(objectContext);

            UserPRM userPRM = factory.FindObject(personId);

            // The null check comes first in both conditions so LicensedHealthcareProfessional is
            // only read on a found user.
            if (userPRM != null && userPRM.LicensedHealthcareProfessional)
            {
                return await this.RegisterFhirProvider(objectContext, personId);
            }
            else if (userPRM != null)
            {
                return await this.RegisterFhirPerson(objectContext, personId);
            }

            // Reached only when no PRM user exists for the id; the code 420 is returned as given.
            return CommandResult.Failure<PersonIdentityRegistrationResponseDto>("Unable to find user.", 420);
        }

        /// <summary>
        /// Registers the person as a FHIR person without first loading a PRM user. If an identity
        /// of type FhirPerson is already stored, the stored verification data is returned and
        /// nothing is posted or saved again. Otherwise the registration is posted and the new
        /// relationship saved.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterExternalFhirPrmUser(ObjectContext objectContext, Guid personId)
        {
            if (this._fhirRegistrationService.IsLicensedForFhir())
            {
                // The token is fetched before anything else, so a token failure stops the call
                // before any lookup or post.
                CommandResult<string> accessTokenResult = await this._identityService
                  .GetDralanoIdentityAccessToken(objectContext);

                // By its use here, ConvertIfFailure reports true on a failed result and hands back
                // that failure retyped as the response type, which is returned unchanged.
                if (accessTokenResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> accessTokenResponse))
                {
                    return accessTokenResponse;
                }

                // The existing identity and the API resource URL are read before the requirements.
                // The requirements must still succeed even when an identity already exists,
                // because the reply reuses their challenge fields.
                PersonIdentityResponseDto personIdentity = await this._personIdentityService
                  .GetPersonIdentity(objectContext, personId, RelPersonIdentitySubject.Types.FhirPerson);
                string apiResourceUrl = await this._identityService.GetApiResourceUrl(objectContext);

                CommandResult<PersonIdentityRegistrationDto> personRegistrationResult = await this._personIdentityService
                  .GetFhirPersonIdentityRegistrationRequirements(objectContext, personId);

                if (personRegistrationResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> personRegistrationResponse))
                {
                    return personRegistrationResponse;
                }

                // An already-linked person gets the stored verification message and URL back as a
                // success, which keeps repeat calls from posting a second registration.
                if (personIdentity != null)
                {
                    return CommandResult.Success<PersonIdentityRegistrationResponseDto>(new PersonIdentityRegistrationResponseDto()
                    {
                        VerificationMessage = personIdentity.VerificationMessage,
                        VerificationUrl = personIdentity.VerificationUrl,
                        ChallengeAnswer = personRegistrationResult.Result.ChallengeAnswer,
                        ChallengeQuestion = personRegistrationResult.Result.ChallengeQuestion,
                        ApiResourceUrl = apiResourceUrl,
                        PersonId = personId,
                        Type = RelPersonIdentitySubject.Types.FhirPerson
                    });
                }

                // Posts the registration using the token from the first step and the requirements
                // fetched above; its result carries the verification message and URL used in the
                // reply.
                CommandResult<cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO.UsersRegistrationResponseDto> result = await this._identityService
                  .PostRegisterFhirPerson(objectContext, accessTokenResult.Result, personRegistrationResult.Result);

                if (result.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> resultResponse))
                {
                    return resultResponse;
                }
                PersonIdentityRegistrationDto registrationData = personRegistrationResult.Result;

                this._log.Debug("Registration FHIR Identity Practitioner for personID " + registrationData.PersonIdentifier);

                // The relationship is saved only after a successful post. Its Task is awaited, so
                // an exception from the save propagates and no success reply is built.
                await this._personIdentityService.SavePersonToIdentityRelationship(objectContext, personId, result.Result, RelPersonIdentitySubject.Types.FhirPerson);

                // Message and URL come from the fresh post, while the challenge fields come from
                // the requirements; the type is always FhirPerson on this path.
                return CommandResult.Success<PersonIdentityRegistrationResponseDto>(new PersonIdentityRegistrationResponseDto()
                {
                    VerificationMessage = result.Result.Message,
                    VerificationUrl = result.Result.VerificationUrl,
                    ChallengeAnswer = personRegistrationResult.Result.ChallengeAnswer,
                    ChallengeQuestion = personRegistrationResult.Result.ChallengeQuestion,
                    ApiResourceUrl = apiResourceUrl,
                    PersonId = personId,
                    Type = RelPersonIdentitySubject.Types.FhirPerson
                });
            }
            // Reached only when the licence check at the top fails; no token is fetched and no
            // service is called.
            return CommandResult.Failure<PersonIdentityRegistrationResponseDto>(FhirPersonRegistrationService.NOT_LICENSED_MESSAGE, 401);

        }

        /// <summary>
        /// Delegates to the FHIR registration service on every call, with no caching, so each
        /// caller sees the current licence state.
        /// </summary>
        public bool IsLicensedForFhir()
        {
            return this._fhirRegistrationService.IsLicensedForFhir();
        }

        #region FHIR 1XB
        /// <summary>
        /// Builds the identity site's overview URL from the "IdentityApi.BaseUrl" parameter, or
        /// returns an empty string when the parameter is not found.
        /// </summary>
        public async Task<CommandResult<string>> GetFhirUserRevokeUrl()
        {
            // Opens its own "IdentityContext" object context instead of taking one from the
            // caller; the using block disposes it on every return path.
            using (ObjectContext objectContext = this._productParameterRepository.AppServerDbContext.GetDefaultObjectContext("IdentityContext", null))
            {
                var revokeUrl = await this._productParameterRepository.ReadByNameAsync(objectContext, "IdentityApi.BaseUrl");

                // The parameter value is joined directly to "ui/home/overview", so it must end
                // with a path separator to form a valid URL.
                if (revokeUrl != null)
                {
                    return revokeUrl.StringValue + "ui/home/overview";
                }

                // An empty string is returned as a success through the implicit conversion to
                // CommandResult, not as a failure.
                return "";
            }
        }

        /// <summary>
        /// Practitioner counterpart of RegisterFhirPerson. It uses practitioner requirements, the
        /// FhirPractitioner identity type and the provider post, and returns stored verification
        /// data when a practitioner identity already exists.
        /// </summary>
        private async Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterFhirProvider(ObjectContext objectContext, Guid providerId)
        {
            if (this._fhirRegistrationService.IsLicensedForFhir())
            {
                CommandResult<string> accessTokenResult = await this._identityService
                  .GetDralanoIdentityAccessToken(objectContext);

                if (accessTokenResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> accessTokenResponse))
                {
                    return accessTokenResponse;
                }

                // Here the requirements are fetched and checked before the existing identity is
                // read, so a requirements failure returns without any identity lookup.
                CommandResult<PersonIdentityRegistrationDto> practitionerRegistrationResult = await this._personIdentityService
                  .GetFhirPractitionerIdentityRegistrationRequirements(objectContext, providerId);

                if (practitionerRegistrationResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> practitionerRegistrationResponse))
                {
                    return practitionerRegistrationResponse;
                }

                PersonIdentityResponseDto personIdentity = await this._personIdentityService
                  .GetPersonIdentity(objectContext, providerId, RelPersonIdentitySubject.Types.FhirPractitioner);
                string apiResourceUrl = await this._identityService.GetApiResourceUrl(objectContext);
                // An already-linked practitioner is answered from the stored identity, and the
                // registration is not posted again.
                if (personIdentity != null)
                {
                    return CommandResult.Success<PersonIdentityRegistrationResponseDto>(new PersonIdentityRegistrationResponseDto()
                    {
                        VerificationMessage = personIdentity.VerificationMessage,
                        VerificationUrl = personIdentity.VerificationUrl,
                        ChallengeAnswer = practitionerRegistrationResult.Result.ChallengeAnswer,
                        ChallengeQuestion = practitionerRegistrationResult.Result.ChallengeQuestion,
                        ApiResourceUrl = apiResourceUrl,
                        PersonId = providerId,
                        Type = RelPersonIdentitySubject.Types.FhirPractitioner
                    });
                }

                // Posts the practitioner registration with the token and the practitioner
                // requirements.
                CommandResult<cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO.UsersRegistrationResponseDto> result = await this._identityService
                  .PostRegisterFhirProvider(objectContext, accessTokenResult.Result, practitionerRegistrationResult.Result);

                if (result.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> resultResponse))
                {
                    return resultResponse;
                }
                PersonIdentityRegistrationDto registrationData = practitionerRegistrationResult.Result;

                this._log.Debug("Registration FHIR Identity Practitioner for personID " + registrationData.PersonIdentifier);

                // The link is stored under FhirPractitioner, so GetFhirUserReset finds it only
                // after the FhirPerson and FhirPatient lookups come back empty.
                await this._personIdentityService.SavePersonToIdentityRelationship(objectContext, providerId, result.Result, RelPersonIdentitySubject.Types.FhirPractitioner);

                return CommandResult.Success<PersonIdentityRegistrationResponseDto>(new PersonIdentityRegistrationResponseDto()
                {
                    VerificationMessage = result.Result.Message,
                    VerificationUrl = result.Result.VerificationUrl,
                    ChallengeAnswer = practitionerRegistrationResult.Result.ChallengeAnswer,
                    ChallengeQuestion = practitionerRegistrationResult.Result.ChallengeQuestion,
                    ApiResourceUrl = apiResourceUrl,
                    PersonId = providerId,
                    Type = RelPersonIdentitySubject.Types.FhirPractitioner
                });
            }
            // Reached only when the licence check fails.
            return CommandResult.Failure<PersonIdentityRegistrationResponseDto>(FhirPersonRegistrationService.NOT_LICENSED_MESSAGE, 401);

        }

        /// <summary>
        /// Registers a non-professional PRM user as a FHIR person; the steps match
        /// RegisterExternalFhirPrmUser, including the early return for an existing FhirPerson
        /// identity.
        /// </summary>
        private async Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterFhirPerson(ObjectContext objectContext, Guid personId)
        {
            if (this._fhirRegistrationService.IsLicensedForFhir())
            {
                CommandResult<string> accessTokenResult = await this._identityService
                  .GetDralanoIdentityAccessToken(objectContext);

                if (accessTokenResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> accessTokenResponse))
                {
                    return accessTokenResponse;
                }

                // As in the external path, the identity and resource URL are read before the
                // requirements, and a requirements failure still ends the call.
                PersonIdentityResponseDto personIdentity = await this._personIdentityService
                  .GetPersonIdentity(objectContext, personId, RelPersonIdentitySubject.Types.FhirPerson);
                string apiResourceUrl = await this._identityService.GetApiResourceUrl(objectContext);

                CommandResult<PersonIdentityRegistrationDto> personRegistrationResult = await this._personIdentityService
                  .GetFhirPersonIdentityRegistrationRequirements(objectContext, personId);

                if (personRegistrationResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> personRegistrationResponse))
                {
                    return personRegistrationResponse;
                }

                // Existing identity: reply with stored verification data, skip the post and the
                // save.
                if (personIdentity != null)
                {
                    return CommandResult.Success<PersonIdentityRegistrationResponseDto>(new PersonIdentityRegistrationResponseDto()
                    {
                        VerificationMessage = personIdentity.VerificationMessage,
                        VerificationUrl = personIdentity.VerificationUrl,
                        ChallengeAnswer = personRegistrationResult.Result.ChallengeAnswer,
                        ChallengeQuestion = personRegistrationResult.Result.ChallengeQuestion,
                        ApiResourceUrl = apiResourceUrl,
                        PersonId = personId,
                        Type = RelPersonIdentitySubject.Types.FhirPerson
                    });
                }

                // Posts the person registration with the token and the person requirements.
                CommandResult<cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO.UsersRegistrationResponseDto> result = await this._identityService
                  .PostRegisterFhirPerson(objectContext, accessTokenResult.Result, personRegistrationResult.Result);

                if (result.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> resultResponse))
                {
                    return resultResponse;
                }

                PersonIdentityRegistrationDto registrationData = personRegistrationResult.Result;

                this._log.Debug("Registration FHIR Identity User for personID " + registrationData.PersonIdentifier);

                // Saved as FhirPerson, the first type GetFhirUserReset looks for.
                await this._personIdentityService.SavePersonToIdentityRelationship(objectContext, personId, result.Result, RelPersonIdentitySubject.Types.FhirPerson);

                return CommandResult.Success<PersonIdentityRegistrationResponseDto>(new PersonIdentityRegistrationResponseDto()
                {
                    VerificationMessage = result.Result.Message,
                    VerificationUrl = result.Result.VerificationUrl,
                    ChallengeAnswer = personRegistrationResult.Result.ChallengeAnswer,
                    ChallengeQuestion = personRegistrationResult.Result.ChallengeQuestion,
                    ApiResourceUrl = apiResourceUrl,
                    PersonId = personId,
                    Type = RelPersonIdentitySubject.Types.FhirPerson
                });
            }
            return CommandResult.Failure<PersonIdentityRegistrationResponseDto>(FhirPersonRegistrationService.NOT_LICENSED_MESSAGE, 401);

        }
        #endregion

        /// <summary>
        /// Pure pass-through to the person identity service; a null result is returned unchanged.
        /// </summary>
        public async Task<PersonIdentityResponseDto> GetPersonIdentityFromSubjectId(IObjectContextAsync objectContext, Guid subjectId, RelPersonIdentitySubject.Types type)
        {
            return await this._personIdentityService.GetPersonIdentityFromSubjectId(objectContext, subjectId, type);
        }

        /// <summary>
        /// Pure pass-through; the same lookup the registration methods use to spot an existing
        /// link.
        /// </summary>
        public async Task<PersonIdentityResponseDto> GetPersonIdentity(IObjectContextAsync objectContext, Guid personId, RelPersonIdentitySubject.Types type)
        {
            return await this._personIdentityService.GetPersonIdentity(objectContext, personId, type);
        }

        #region  FHIR

        /// <summary>
        /// Registers a patient with the FHIR identity service. No stored identity is looked up
        /// first, so each successful call posts a registration and saves a relationship of type
        /// FhirPatient.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterFhirPatient(ObjectContext objectContext, Guid personId)
        {
            if (this._fhirRegistrationService.IsLicensedForFhir())
            {
                // The same context is also typed as IObjectContextAsync, which the patient
                // requirements call and the patient post take, while the token, URL and save calls
                // take the ObjectContext.
                IObjectContextAsync asyncObjectContext = objectContext;

                CommandResult<string> accessTokenResult = await this._identityService
                  .GetDralanoIdentityAccessToken(objectContext);

                if (accessTokenResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> accessTokenResponse))
                {
                    return accessTokenResponse;
                }

                // Patient requirements feed both the post and the challenge fields of the reply.
                CommandResult<PersonIdentityRegistrationDto> getRegistrationRequirementsResult = await this._personIdentityService
                  .GetFhirPatientIdentityRegistrationRequirements(asyncObjectContext, personId);

                if (getRegistrationRequirementsResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> getRegRequirementsResponse))
                {
                    return getRegRequirementsResponse;
                }

                // The resource URL is read only after both the token and the requirements have
                // succeeded, so an early failure skips this call.
                string apiResourceUrl = await this._identityService.GetApiResourceUrl(objectContext);

                // Posts the patient registration with the token and the patient requirements.
                CommandResult<cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO.UsersRegistrationResponseDto> postRegisterPatientResult = await this._identityService
                  .PostRegisterFhirPatient(asyncObjectContext, accessTokenResult.Result, getRegistrationRequirementsResult.Result);

                if (postRegisterPatientResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> postRegPatientResponse))
                {
                    return postRegPatientResponse;
                }
                PersonIdentityRegistrationDto registrationData = getRegistrationRequirementsResult.Result;

                this._log.Debug("Registration FHIR Identity Patient for personID " + registrationData.PersonIdentifier);

                // Stored as FhirPatient, the second type GetFhirUserReset tries.
                await this._personIdentityService.SavePersonToIdentityRelationship(objectContext, personId, postRegisterPatientResult.Result, RelPersonIdentitySubject.Types.FhirPatient);

                return CommandResult.Success<PersonIdentityRegistrationResponseDto>(new PersonIdentityRegistrationResponseDto()
                {
                    VerificationMessage = postRegisterPatientResult.Result.Message,
                    VerificationUrl = postRegisterPatientResult.Result.VerificationUrl,
                    ChallengeAnswer = getRegistrationRequirementsResult.Result.ChallengeAnswer,
                    ChallengeQuestion = getRegistrationRequirementsResult.Result.ChallengeQuestion,
                    ApiResourceUrl = apiResourceUrl,
                    PersonId = personId,
                    Type = RelPersonIdentitySubject.Types.FhirPatient
                });
            }

            // Reached only when the licence check fails.
            return CommandResult.Failure<PersonIdentityRegistrationResponseDto>(FhirPersonRegistrationService.NOT_LICENSED_MESSAGE, 401);

        }
        #endregion

        #region API
        /// <summary>
        /// Registers a patient with the identity service without any licence check. It follows the
        /// same steps as the FHIR path but uses patient requirements and the generic
        /// PostRegisterIdentityUser call.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterPatient(ObjectContext objectContext, Guid personId)
        {
            // Typed as IObjectContextAsync because the requirements and post calls take that form.
            IObjectContextAsync asyncObjectContext = objectContext;

            CommandResult<string> accessTokenResult = await this._identityService
              .GetDralanoIdentityAccessToken(objectContext);

            if (accessTokenResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> accessTokenResponse))
            {
                return accessTokenResponse;
            }

            CommandResult<PersonIdentityRegistrationDto> getRegistrationRequirementsResult = await this._personIdentityService
              .GetPatientIdentityRegistrationRequirements(asyncObjectContext, personId);

            if (getRegistrationRequirementsResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> getRegRequirementsResponse))
            {
                return getRegRequirementsResponse;
            }

            // Uses the same post as RegisterUser; only the requirements passed in differ.
            CommandResult<cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO.UsersRegistrationResponseDto> postRegisterPatientResult = await this._identityService
              .PostRegisterIdentityUser(asyncObjectContext, accessTokenResult.Result, getRegistrationRequirementsResult.Result);

            if (postRegisterPatientResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> postRegPatientResponse))
            {
                return postRegPatientResponse;
            }
            PersonIdentityRegistrationDto registrationData = getRegistrationRequirementsResult.Result;

            this._log.Debug("Registration Identity Patient for personID " + registrationData.PersonIdentifier);

            // The relationship is saved with type FhirPerson, so later lookups by that type find
            // patients registered here.
            await this._personIdentityService.SavePersonToIdentityRelationship(objectContext, personId, postRegisterPatientResult.Result, RelPersonIdentitySubject.Types.FhirPerson);

            // ApiResourceUrl is left unset in this reply, unlike the FHIR paths.
            return CommandResult.Success<PersonIdentityRegistrationResponseDto>(new PersonIdentityRegistrationResponseDto()
            {
                VerificationMessage = postRegisterPatientResult.Result.Message,
                VerificationUrl = postRegisterPatientResult.Result.VerificationUrl,
                ChallengeAnswer = getRegistrationRequirementsResult.Result.ChallengeAnswer,
                ChallengeQuestion = getRegistrationRequirementsResult.Result.ChallengeQuestion,
                PersonId = personId,
                Type = RelPersonIdentitySubject.Types.FhirPerson
            });


        }

        /// <summary>
        /// Registers a non-patient with the identity service without any licence check, using user
        /// requirements and the same generic post as RegisterPatient.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationResponseDto>> RegisterUser(ObjectContext objectContext, Guid personId)
        {
            IObjectContextAsync asyncObjectContext = objectContext;

            CommandResult<string> accessTokenResult = await this._identityService
              .GetDralanoIdentityAccessToken(objectContext);

            if (accessTokenResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> accessTokenResponse))
            {
                return accessTokenResponse;
            }

            // User requirements supply both the posted data and the challenge question and answer.
            CommandResult<PersonIdentityRegistrationDto> getRegistrationRequirementsResult = await this._personIdentityService
              .GetUserIdentityRegistrationRequirements(asyncObjectContext, personId);

            if (getRegistrationRequirementsResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> getRegRequirementsResponse))
            {
                return getRegRequirementsResponse;
            }

            // Posts the user registration with the token and the user requirements.
            CommandResult<cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO.UsersRegistrationResponseDto> postRegisterPatientResult = await this._identityService
              .PostRegisterIdentityUser(asyncObjectContext, accessTokenResult.Result, getRegistrationRequirementsResult.Result);

            if (postRegisterPatientResult.ConvertIfFailure(out CommandResult<PersonIdentityRegistrationResponseDto> postRegPatientResponse))
            {
                return postRegPatientResponse;
            }

            PersonIdentityRegistrationDto registrationData = getRegistrationRequirementsResult.Result;

            this._log.Debug("Registration Identity User for personID " + registrationData.PersonIdentifier);

            // Saved as FhirPerson, matching RegisterPatient.
            await this._personIdentityService.SavePersonToIdentityRelationship(objectContext, personId, postRegisterPatientResult.Result, RelPersonIdentitySubject.Types.FhirPerson);

            // As in RegisterPatient, no ApiResourceUrl is set.
            return CommandResult.Success<PersonIdentityRegistrationResponseDto>(new PersonIdentityRegistrationResponseDto()
            {
                VerificationMessage = postRegisterPatientResult.Result.Message,
                VerificationUrl = postRegisterPatientResult.Result.VerificationUrl,
                ChallengeAnswer = getRegistrationRequirementsResult.Result.ChallengeAnswer,
                ChallengeQuestion = getRegistrationRequirementsResult.Result.ChallengeQuestion,
                PersonId = personId,
                Type = RelPersonIdentitySubject.Types.FhirPerson
            });
        }

        /// <summary>
        /// Saves confirmed portal data and reduces the outcome to a bool. Any exception is logged
        /// and turned into false, so callers never see its details.
        /// </summary>
        public async Task<bool> SavePersonConfirmedData(IObjectContextAsync objectContext, PortalUserDataComfirmationDto userData)
        {
            try
            {
                await this._personIdentityService
                  .SavePersonConfirmedData(objectContext, userData);
                return true;
            }
            catch (Exception e)
            {
                // The exception is passed to the logger so its details appear in the log.
                this._log.Error("Save Comfirmation Data Error", e);
                return false;
            }
        }

        /// <summary>
        /// Pass-through; the result is returned as the service gives it.
        /// </summary>
        public async Task<PortalUserDataComfirmationDto> GetPersonConfirmationData(IObjectContextAsync objectContext, Guid id)
        {
            return await this._personIdentityService
              .GetPersonConfirmationData(objectContext, id);
        }

        /// <summary>
        /// Builds the URL to reset two-factor authentication for a person's linked identity. It
        /// returns an empty string when the person has no link or the base URL parameter is
        /// missing.
        /// </summary>
        public async Task<CommandResult<string>> GetFhirUserReset(Guid personId)
        {

            // Opens and disposes its own "IdentityContext" context, like GetFhirUserRevokeUrl.
            using (ObjectContext objectContext = this._productParameterRepository.AppServerDbContext.GetDefaultObjectContext("IdentityContext", null))
            {
                PersonIdentityResponseDto personIdentity = null;
                // Link types are tried in a fixed order: FhirPerson, then FhirPatient, then
                // FhirPractitioner. The first one found wins, so a person linked under several
                // types is reset by the FhirPerson link.
                personIdentity = await this._personIdentityService
                  .GetPersonIdentity(objectContext, personId, RelPersonIdentitySubject.Types.FhirPerson);
                if (personIdentity == null)
                {
                    personIdentity = await this._personIdentityService
                      .GetPersonIdentity(objectContext, personId, RelPersonIdentitySubject.Types.FhirPatient);
                }

                if (personIdentity == null)
                {
                    personIdentity = await this._personIdentityService
                      .GetPersonIdentity(objectContext, personId, RelPersonIdentitySubject.Types.FhirPractitioner);
                }

                // No link of any of the three types gives an empty string as a success, not a
                // failure.
                if (personIdentity == null)
                {
                    return "";
                }
                // The URL uses the identity's SubjectId, not the local person id.
                Guid userId = personIdentity.SubjectId;
                var revokeUrl = await this._productParameterRepository.ReadByNameAsync(objectContext, "IdentityApi.BaseUrl");

                // Example: with base value "B/" and subject id G, the result is
                // "B/api/user/G/reset-2fa". The base is joined without a separator, so it must end
                // with one.
                if (revokeUrl != null)
                {
                    return string.Format("{0}api/user/{1}/reset-2fa", revokeUrl.StringValue, userId);
                }

                return "";
            }
        }
        #endregion
    }
}

/*
 * Looks up a person's link to an external identity subject, builds identity registration data from
 * a Person record, checks that data for required fields, and saves new links and confirmed contact
 * data. Lookups run on the object context passed in, using fetch specifications keyed on PersonUid
 * or SubjectUid, and found links are mapped to response DTOs. The five requirement methods share
 * one path: GetPerson, then CreatePersonIdentityRegistrationDto, then five field checks gathered
 * into one ValidationResults. Writes happen only through SaveChangesAsync on the caller's context.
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
using FrameworkBO.Server.Interfaces.Identity;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.Util;
using log4net;

namespace FrameworkBO.Server.Identity
{
    /// <summary>
    /// Keeps no per-call state; the mappers and user context set in the constructor are shared by
    /// every call, and data comes from the context or Person given to each method.
    /// </summary>
    public class PersonIdentityService : IPersonIdentityService
    {
        /// <summary>
        /// Turns a fetched link row into the response DTO for both GetPersonIdentity lookups.
        /// </summary>
        private readonly IAutoTypeMapper<RelPersonIdentitySubject, PersonIdentityResponseDto> _relPersonIdentitySubjectMapper_db2dto;
        private readonly IAutoTypeMapper<Person, PatientIdentityRegistrationDto> _patientIdentityRegistrationDto_db2dto;
        /// <summary>
        /// Supplies the id stamped as LastModifiedByUid on new links; it or its CurrentUser may be
        /// null.
        /// </summary>
        private readonly ICurrentUserContext _currentUserContext;
        /// <summary>
        /// The {0} slot takes a field description, so "an email address" gives "You must first
        /// enter an email address in your personal information to begin FHIR registration."
        /// </summary>
        private const string ERR_MSG_TPL = "You must first enter {0} in your personal information to begin FHIR registration.";


        public PersonIdentityService(IAutoTypeMapper<RelPersonIdentitySubject, PersonIdentityResponseDto> relPersonIdentitySubjectMapper_db2dto,
                                        IAutoTypeMapper<Person, PatientIdentityRegistrationDto> patientIdentityRegistrationDto_db2dto,
                                        ICurrentUserContext currentUserContext)
        {
            _relPersonIdentitySubjectMapper_db2dto = relPersonIdentitySubjectMapper_db2dto;
            _patientIdentityRegistrationDto_db2dto = patientIdentityRegistrationDto_db2dto;
            _currentUserContext = currentUserContext;
        }


        /// <summary>
        /// Finds the person's link of the given type and maps it, or returns null when no such link
        /// exists.
        /// </summary>
        public async Task<PersonIdentityResponseDto> GetPersonIdentity(IObjectContextAsync objectContext, Guid personId, RelPersonIdentitySubjectBase.Types type)
        {
            var fetchSpec = new FetchSpecification<RelPersonIdentitySubject>
            {
                Qualifier = Neo.Core.Qualifier.Format("PersonUid={0} AND Type={1}", personId, type)
            };
            var relPersonIdentitySubject = await objectContext.GetObjectAsync<RelPersonIdentitySubject>(fetchSpec);
            return relPersonIdentitySubject == null ? null : _relPersonIdentitySubjectMapper_db2dto.Map(relPersonIdentitySubject);
        }

        /// <summary>
        /// Same lookup keyed by SubjectUid, the value RelatePersonToIdentity copies from the
        /// registration response's SubjectId.
        /// </summary>
        public async Task<PersonIdentityResponseDto> GetPersonIdentityFromSubjectId(IObjectContextAsync objectContext, Guid subjectId, RelPersonIdentitySubjectBase.Types type)
        {
            var fetchSpec = new FetchSpecification<RelPersonIdentitySubject>
            {
                Qualifier = Neo.Core.Qualifier.Format("SubjectUid={0} AND Type={1}", subjectId, type)
            };
            var relPersonIdentitySubject = await objectContext.GetObjectAsync<RelPersonIdentitySubject>(fetchSpec);
            return relPersonIdentitySubject == null ? null : _relPersonIdentitySubjectMapper_db2dto.Map(relPersonIdentitySubject);
        }

        /// <summary>
        /// Returns failure with code 420 when the person is missing, failure with the collected
        /// messages when a field is missing, and otherwise success carrying the DTO.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationDto>> GetFhirPatientIdentityRegistrationRequirements(IObjectContextAsync objectContext, Guid personId)
        {
            var person = await GetPerson(objectContext, personId);

            var identityRegistration = CreatePersonIdentityRegistrationDto(person);

            // CreatePersonIdentityRegistrationDto returns null only for a null person, so this
            // branch means GetPerson found nothing.
            if (identityRegistration == null)
            {
                return CommandResult.Failure<PersonIdentityRegistrationDto>("Patient record not found.", 420);
            }

            // Errors are gathered rather than returned at the first one, so a person missing both
            // email and birth date gets two messages in one result.
            var results = new ValidationResults();

            // IsNullOrEmpty lets a whitespace-only value pass this check.
            if (string.IsNullOrEmpty(identityRegistration.Email))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "an email address")));
            }
            if (string.IsNullOrEmpty(identityRegistration.Name))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your full name")));
            }
            if (string.IsNullOrEmpty(identityRegistration.GivenName))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your first name")));
            }
            if (string.IsNullOrEmpty(identityRegistration.FamilyName))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your last name")));
            }
            // DateOfBirth is copied straight from Person.Birthdate, so this fails only when no
            // birth date is stored.
            if (identityRegistration.DateOfBirth == null)
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your date of birth")));
            }

            // Any added error fails the whole call and the caller receives every message at once.
            if (!results.IsValid)
            {
                return CommandResult.Failure<PersonIdentityRegistrationDto>(results);
            }

            return CommandResult.Success(identityRegistration);
        }

        /// <summary>
        /// Runs the same checks as the patient variant and differs only in the not-found message,
        /// so edits to the rules must be repeated in every variant.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationDto>> GetFhirPersonIdentityRegistrationRequirements(IObjectContextAsync objectContext, Guid personId)
        {
            var person = await GetPerson(objectContext, personId);

            var identityRegistration = CreatePersonIdentityRegistrationDto(person);

            if (identityRegistration == null)
            {
                return CommandResult.Failure<PersonIdentityRegistrationDto>("No person found.", 420);
            }

            var results = new ValidationResults();

            if (string.IsNullOrEmpty(identityRegistration.Email))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "an email address")));
            }
            if (string.IsNullOrEmpty(identityRegistration.Name))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your full name")));
            }
            if (string.IsNullOrEmpty(identityRegistration.GivenName))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your first name")));
            }
            if (string.IsNullOrEmpty(identityRegistration.FamilyName))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your last name")));
            }
            if (identityRegistration.DateOfBirth == null)
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your date of birth")));
            }

            if (!results.IsValid)
            {
                return CommandResult.Failure<PersonIdentityRegistrationDto>(results);
            }

            // The DTO is converted implicitly to the CommandResult return type.
            return identityRegistration;
        }

        /// <summary>
        /// Same checks and not-found message as the person variant.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationDto>> GetFhirPractitionerIdentityRegistrationRequirements(IObjectContextAsync objectContext, Guid personId)
        {
            var person = await GetPerson(objectContext, personId);

            var identityRegistration = CreatePersonIdentityRegistrationDto(person);

            if (identityRegistration == null)
            {
                return CommandResult.Failure<PersonIdentityRegistrationDto>("No person found.", 420);
            }

            var results = new ValidationResults();

            if (string.IsNullOrEmpty(identityRegistration.Email))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "an email address")));
            }
            if (string.IsNullOrEmpty(identityRegistration.Name))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your full name")));
            }
            if (string.IsNullOrEmpty(identityRegistration.GivenName))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your first name")));
            }
            if (string.IsNullOrEmpty(identityRegistration.FamilyName))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your last name")));
            }
            if (identityRegistration.DateOfBirth == null)
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your date of birth")));
            }

            if (!results.IsValid)
            {
                return CommandResult.Failure<PersonIdentityRegistrationDto>(results);
            }

            return identityRegistration;
        }

        /// <summary>
        /// Same checks and not-found message as the person variant.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationDto>> GetPatientIdentityRegistrationRequirements(IObjectContextAsync objectContext, Guid personId)
        {
            var person = await GetPerson(objectContext, personId);

            var identityRegistration = CreatePersonIdentityRegistrationDto(person);

            if (identityRegistration == null)
            {
                return CommandResult.Failure<PersonIdentityRegistrationDto>("No person found.", 420);
            }

            var results = new ValidationResults();

            if (string.IsNullOrEmpty(identityRegistration.Email))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "an email address")));
            }
            if (string.IsNullOrEmpty(identityRegistration.Name))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your full name")));
            }
            if (string.IsNullOrEmpty(identityRegistration.GivenName))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your first name")));
            }
            if (string.IsNullOrEmpty(identityRegistration.FamilyName))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your last name")));
            }
            if (identityRegistration.DateOfBirth == null)
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your date of birth")));
            }

            if (!results.IsValid)
            {
                return CommandResult.Failure<PersonIdentityRegistrationDto>(results);
            }

            return identityRegistration;
        }

        /// <summary>
        /// Same checks and not-found message as the person variant.
        /// </summary>
        public async Task<CommandResult<PersonIdentityRegistrationDto>> GetUserIdentityRegistrationRequirements(IObjectContextAsync objectContext, Guid personId)
        {
            var person = await GetPerson(objectContext, personId);

            var identityRegistration = CreatePersonIdentityRegistrationDto(person);

            if (identityRegistration == null)
            {
                return CommandResult.Failure<PersonIdentityRegistrationDto>("No person found.", 420);
            }

            var results = new ValidationResults();

            if (string.IsNullOrEmpty(identityRegistration.Email))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "an email address")));
            }
            if (string.IsNullOrEmpty(identityRegistration.Name))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your full name")));
            }
            if (string.IsNullOrEmpty(identityRegistration.GivenName))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your first name")));
            }
            if (string.IsNullOrEmpty(identityRegistration.FamilyName))
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your last name")));
            }
            if (identityRegistration.DateOfBirth == null)
            {
                results.Errors.Add(new ValidationResult(string.Format(ERR_MSG_TPL, "your date of birth")));
            }

            if (!results.IsValid)
            {
                return CommandResult.Failure<PersonIdentityRegistrationDto>(results);
            }

            return identityRegistration;
        }


        /// <summary>
        /// Creates and saves a link only when the person has no link of this type; an existing link
        /// is left as is, even if responseDto carries a different subject.
        /// </summary>
        public async Task SavePersonToIdentityRelationship(Neo.Core.ObjectContext objectContext, Guid personId, cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO.UsersRegistrationResponseDto responseDto, RelPersonIdentitySubjectBase.Types type)
        {
            // The concrete ObjectContext is passed where the lookup expects IObjectContextAsync,
            // so the check and the insert use one context.
            var personIdentity = await GetPersonIdentity(objectContext, personId, type);

            if (personIdentity == null)
            {
                // The return value is not needed here; the object is made through a factory bound
                // to this context, and the save that follows writes it.
                RelatePersonToIdentity(objectContext, personId, responseDto, type);

                await objectContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Fills a new link from the registration response; nothing is saved here, so callers must
        /// save the context afterwards.
        /// </summary>
        private RelPersonIdentitySubject RelatePersonToIdentity(Neo.Core.ObjectContext objectContext, Guid personId, cyviRix.FrameworkBO.WebServices.RestClients.PlatformServices.DTO.UsersRegistrationResponseDto responseDto, RelPersonIdentitySubjectBase.Types type)
        {
            var relPersonIdentitySubject = new RelPersonIdentitySubjectFactory(objectContext).CreateObject();
            relPersonIdentitySubject.PersonUid = personId;
            relPersonIdentitySubject.SubjectUid = responseDto.SubjectId;
            relPersonIdentitySubject.VerificationUrl = responseDto.VerificationUrl;
            relPersonIdentitySubject.VerificationMessage = responseDto.Message;
            relPersonIdentitySubject.Type = type;
            // Falls back to Guid.Empty when there is no user context or no current user.
            relPersonIdentitySubject.LastModifiedByUid = _currentUserContext?.CurrentUser?.UserId ?? Guid.Empty;
            return relPersonIdentitySubject;
        }

        /// <summary>
        /// Returns the Person with this PersonUid, or null when none matches; every person-based
        /// method here goes through it.
        /// </summary>
        private async Task<Person> GetPerson(IObjectContextAsync objectContext, Guid personId)
        {
            var fetchSpec = new FetchSpecification<Person>
            {
                Qualifier = Neo.Core.Qualifier.Format("PersonUid={0}", personId)
            };
            var person = await objectContext.GetObjectAsync<Person>(fetchSpec);
            return person;
        }

        /// <summary>
        /// Returns the email and birth date for the user to confirm, or null when the person is not
        /// found.
        /// </summary>
        public async Task<PortalUserDataComfirmationDto> GetPersonConfirmationData(IObjectContextAsync objectContext, Guid id)
        {
            var person = await GetPerson(objectContext, id);
            if (person != null)
            {
                var portalUserConfirmation = new PortalUserDataComfirmationDto
                {
                    PersonUid = id,
                    EmailAddress = person.Email1,
                };

                // A birth date equal to DateTime.MinValue is treated as missing and leaves
                // DateOfBirth unset.
                if (person.Birthdate.HasValue && person.Birthdate != DateTime.MinValue)
                {
                    portalUserConfirmation.DateOfBirth = person.Birthdate;
                }

                return portalUserConfirmation;
            }
            return null;
        }

        /// <summary>
        /// Overwrites both fields with the DTO's values, including empty or null ones; when the
        /// person is not found nothing is changed or saved.
        /// </summary>
        public async Task SavePersonConfirmedData(IObjectContextAsync objectContext, PortalUserDataComfirmationDto userData)
        {
            Person person = await GetPerson(objectContext, userData.PersonUid);
            if (person != null)
            {
                person.Email1 = userData.EmailAddress;
                person.Birthdate = userData.DateOfBirth;
                await objectContext.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Callers treat the null result for a null person as "not found"; any other person yields
        /// a DTO even if fields are empty, leaving checks to the caller.
        /// </summary>
        public PersonIdentityRegistrationDto CreatePersonIdentityRegistrationDto(Person person)
        {
            if (person != null)
            {
                // These are pulled from various Argonaut/FHIR data standards that cloud compare with what they provide in the Identity Service API.
                // Challenge questions are mandatory according to the HIE Patient Identity Service API, so as a prerequisite we are forcing
                // the users birthday to be the required challenge answer.

                string challengeQuestion = "Your Date Of Birth (MM/DD/YYYY)";
                // Stays empty when there is no birth date; the requirement methods then fail on
                // DateOfBirth.
                var challengeAnswer = "";

                if (person.Birthdate.HasValue)
                {
                    // A birth date of 5 March 1990 gives "03/05/1990", matching the format named
                    // in the question.
                    challengeAnswer = person.Birthdate.DateTime.ToString("MM/dd/yyyy");
                }

                // PersonIdentifier is the GUID text upper-cased, so "3f2504e0-..." becomes
                // "3F2504E0-..."; contact and address fields come from PersonIdentityMapperHelper.
                return new PersonIdentityRegistrationDto
                {
                    PersonIdentifier = person.PersonUid.ToString().ToUpper(),
                    ChallengeQuestion = challengeQuestion,
                    ChallengeAnswer = challengeAnswer,
                    Email = PersonIdentityMapperHelper.MapEmailForRegistration(person),
                    Name = person.FullName,
                    GivenName = person.FirstName,
                    FamilyName = person.LastName,
                    DateOfBirth = person.Birthdate,
                    PhoneNumber = PersonIdentityMapperHelper.MapPhoneForRegistration(person),
                    AddressLine1 = PersonIdentityMapperHelper.MapAddressLine1ForRegistration(person),
                    City = PersonIdentityMapperHelper.MapCityForRegistration(person),
                    State = PersonIdentityMapperHelper.MapStateForRegistration(person),
                    Zip = PersonIdentityMapperHelper.MapZipForRegistration(person)
                };
            }
            return null;
        }
    }
}

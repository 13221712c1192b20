/*
 * Chooses who a linked document is routed to. GetRecipients first uses the users and groups mapped
 * to the document's matched attachment type. If there are none, it looks for the single user whose
 * first and last name match the recipient named in the AI summary. Failing that, it asks the
 * patient-provider service for the patient's provider. The returned list can be empty when no
 * source yields anyone.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Services
{
    using FrameworkBO.Server.AiDocumentLinking.Interfaces;
    using FrameworkBO.Server.AiDocumentLinking.Models;
    using cyviRix.FrameworkBO.Messages;
    using cyviRix.Prm.BusinessObject;
    using Neo.Core;
    using Patient = cyviRix.Prm.BusinessObject.Patient;
    using System.Linq;

    public class AidlRecipientService : IAidlRecipientService
    {
        private readonly IAidlPatientProviderService _patientProviderService;

        public AidlRecipientService(IAidlPatientProviderService patientProviderService)
        {
            _patientProviderService = patientProviderService;
        }

        public IList<RouteByIdentifier> GetRecipients(ObjectContext objectContext, AidlConfigDto configDto, Patient patient, AidlDocumentContext documentContext)
        {
            // Mapped recipients win outright; the name match and provider lookup run only when
            // this list is empty.
            IList<RouteByIdentifier> recipientsUserDefined = GetUserDefinedRecipientsForAttachmentType(objectContext, configDto, documentContext.MatchedAttachmentTypeUid);
            if (recipientsUserDefined.Count > 0)
            {
                return recipientsUserDefined;
            }

            UserPRM? recipientUser = GetRecipientByMatchingValues(objectContext, documentContext);
            if (recipientUser == null)
            {
                documentContext.DocumentStats.NoRecipientFromAI++;
                recipientUser = _patientProviderService.LookForPatientProvider(objectContext, patient);
            }

            if (recipientUser != null)
            {
                // Adds to the list returned by the mapping lookup, which is an empty List at this
                // point.
                recipientsUserDefined.Add(CreateRouteByIdentifierForRecipient(recipientUser));
            }

            return recipientsUserDefined;
        }

        /// <summary>
        /// Looks up each mapped id in the user and group view and drops ids with no row. IsUser is
        /// true only when the row's type is exactly "User".
        /// </summary>
        private IList<RouteByIdentifier> GetUserDefinedRecipientsForAttachmentType(ObjectContext objectContext, AidlConfigDto configDto, Guid attachmentTypeUid)
        {
            IList<Guid> defaultUserAndUserGroups = GetDefaultUserAndUserGroups(configDto, attachmentTypeUid);
            if (!defaultUserAndUserGroups.Any())
            {
                return new List<RouteByIdentifier>();
            }

            return defaultUserAndUserGroups.Select(user => new ViewFindUserAndUserGroupFactory(objectContext).FindFirst("UId = {0}", user))
                .Where(viewFindUserAndUser => viewFindUserAndUser != null).Select(viewFindUserAndUser => new RouteByIdentifier
                {
                    IsUser = viewFindUserAndUser.UserGroupType == "User",
                    Id = viewFindUserAndUser.UId,
                    Name = viewFindUserAndUser.Name
                }).ToList();
        }

        /// <summary>
        /// Skips rows whose target id is empty and removes duplicates, so a type mapped twice to
        /// the same target yields one id.
        /// </summary>
        private IList<Guid> GetDefaultUserAndUserGroups(AidlConfigDto configDto, Guid attachmentTypeUid)
        {
            List<MappingSourceToDestinationDto> mappingDtos = configDto.AttachmentMapping.GetRowsByFromUid(attachmentTypeUid);
            if (mappingDtos.Count == 0)
            {
                return new List<Guid>();
            }

            return mappingDtos.Where(mappingDto => mappingDto.ToUid != Guid.Empty).Select(mappingDto => mappingDto.ToUid).Distinct().ToList();
        }
        
        /// <summary>
        /// Routes to the user's PersonUid, with trailing spaces trimmed from the full name.
        /// </summary>
        private RouteByIdentifier CreateRouteByIdentifierForRecipient(UserPRM recipient) => new RouteByIdentifier
        {
            Id = recipient.PersonUid,
            IsUser = true,
            Name = recipient.Person.FullName.TrimEnd()
        };
        
        /// <summary>
        /// Only an unambiguous match counts: zero users or several users with that first and last
        /// name both return null. A missing summary or recipient passes null names to the query.
        /// </summary>
        private static UserPRM? GetRecipientByMatchingValues(ObjectContext objectContext, AidlDocumentContext documentContext)
        {
            IEntityObjectList<UserPRM> possibleRecipients = new UserPRMFactory(objectContext)
                .FetchEntityList("FindOneUserByFirstNameLastName", "@firstName", documentContext?.Summary?.Recipient?.FirstName, "@lastName", documentContext?.Summary?.Recipient?.LastName);

            return possibleRecipients.Count == 1 ? possibleRecipients.First() : null;
        }
    }
}

/*
 * Stores and reads email responses linked to an email tracking record, and returns detached
 * EmailResponseDto objects to callers instead of entities. Each public method opens its own object
 * context from the injected provider and works through an EmailResponseFactory. Results are mapped
 * with MapToDto before that context is disposed, so no call depends on state left by another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.MobileNeo;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Repositories.Email
{
    public class EmailResponseRepository : IEmailResponseRepository
    {
        private readonly IDBContextProvider _dbContextProvider;
        public EmailResponseRepository(IDBContextProvider dbContextProvider)
        {
            _dbContextProvider = dbContextProvider;
        }

        public EmailResponseDto CreateEmailResponse(Guid emailResponseUid, Guid emailTrackingUid, string responseContent, DateTime? dateTimeOverride = null)
        {
            using (ObjectContext objectContext = _dbContextProvider.GetDefaultObjectContext("EmailResponseRepository.CreateEmailResponse"))
            {
                EmailResponseFactory emailResponseFactory = new EmailResponseFactory(objectContext);
                // The new entity takes the caller-supplied emailResponseUid as its key.
                EmailResponse emailResponse = emailResponseFactory.CreateObject(emailResponseUid);
                emailResponse.EmailTrackingUid = emailTrackingUid;
                emailResponse.ResponseContent = responseContent;
                // CreatedDateTime is assigned only when an override is given; otherwise it keeps
                // whatever value the newly created entity already holds.
                if (dateTimeOverride != null)
                {
                    emailResponse.CreatedDateTime = dateTimeOverride.Value;
                }
                objectContext.SaveChanges(true, 30);
                // The DTO is mapped after the save, so it reflects the values just written.
                return MapToDto(emailResponse);
            }
        }

        public EmailResponseDto ReadEmailResponse(Guid emailResponseUid)
        {
            using (ObjectContext objectContext = _dbContextProvider.GetDefaultObjectContext("EmailResponseRepository.ReadEmailResponse"))
            {
                EmailResponseFactory emailResponseFactory = new EmailResponseFactory(objectContext);
                EmailResponse emailResponse = emailResponseFactory.FindObject(emailResponseUid);
                // A missing key yields null rather than an exception.
                if (emailResponse == null)
                    return null;
               
                return MapToDto(emailResponse);
            }
            
        }

        public List<EmailResponseDto> ReadEmailResponseListByTrackingUid(Guid emailTrackingUid)
        {
            // The list is created before the context opens, so a tracking Uid with no responses
            // returns an empty list, never null.
            var emailResponseDtoList = new List<EmailResponseDto>();
            using (ObjectContext objectContext = _dbContextProvider.GetDefaultObjectContext("EmailResponseRepository.ReadEmailResponseListByTrackingUid"))
            {
                EmailResponseFactory emailResponseFactory = new EmailResponseFactory(objectContext);
                IEntityObjectList<EmailResponse> emailResponseList = emailResponseFactory.Find("EmailTrackingUid = {0}", emailTrackingUid);
                // Mapping runs inside the using block, so every entity is copied into a DTO before
                // its context is disposed.
                emailResponseDtoList.AddRange(emailResponseList.Select(MapToDto));
            }

            return emailResponseDtoList;
        }

        /// <summary>
        /// Copies only the key, the tracking Uid and the content; CreatedDateTime is not mapped, so
        /// it cannot be read back through this repository.
        /// </summary>
        private EmailResponseDto MapToDto(EmailResponse emailResponse)
        {
            return new EmailResponseDto()
            {
                EmailResponseUid = emailResponse.EmailResponseUid,
                EmailTrackingUid = emailResponse.EmailTrackingUid,
                ResponseContent = emailResponse.ResponseContent
            };
        }
    }
}

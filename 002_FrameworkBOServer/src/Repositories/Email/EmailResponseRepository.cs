/*
 * Stores and reads responses tied to an email tracking record, turning each stored EmailResponse
 * into an EmailResponseDto. Every public method opens its own object context from the injected
 * IAppServerDbContext, labelled with the repository and method name. It does its work and maps
 * results before the context is disposed, so calls share nothing beyond the injected context
 * source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.Repositories.Email
{
    public class EmailResponseRepository : IEmailResponseRepository
    {
        private readonly IAppServerDbContext appServerDbContext;

        public EmailResponseRepository(IAppServerDbContext appServerDbContext)
        {
            this.appServerDbContext = appServerDbContext;
        }

        public EmailResponseDto CreateEmailResponse(
            Guid emailResponseUid, 
            Guid emailTrackingUid,
            string responseContent,
            DateTime? dateTimeOverride = null)
        {
            using (var objectContext = appServerDbContext.GetDefaultObjectContext($"{nameof(EmailResponseRepository)}.{nameof(CreateEmailResponse)}"))
            {
                var result = new EmailResponseFactory(objectContext).CreateObject(emailResponseUid);
                result.EmailTrackingUid = emailTrackingUid;
                result.ResponseContent = responseContent;
                
                // CreatedDateTime is replaced only when dateTimeOverride has a value; otherwise it
                // keeps whatever the factory gave the new object.
                if (dateTimeOverride.HasValue)
                {
                    result.CreatedDateTime = dateTimeOverride.Value;
                }

                // SaveChanges runs before mapping, so the returned DTO describes a record that has
                // already been written. The DTO carries only the two uids and the content, not the
                // creation time.
                objectContext.SaveChanges();
                return MapToDto(result);
            }
        }

        public EmailResponseDto ReadEmailResponse(Guid emailResponseUid)
        {
            using (var objectContext = appServerDbContext.GetDefaultObjectContext($"{nameof(EmailResponseRepository)}.{nameof(ReadEmailResponse)}"))
            {
                var result = new EmailResponseFactory(objectContext).FindObject(emailResponseUid);
                // A uid with no stored response yields null rather than an exception.
                if (result == null)
                {
                    return null;
                }
                return MapToDto(result);
            }
        }
        
        public List<EmailResponseDto> ReadEmailResponseListByTrackingUid(Guid emailTrackingUid)
        {
            var result = new List<EmailResponseDto>();

            using (var objectContext = appServerDbContext.GetDefaultObjectContext($"{nameof(EmailResponseRepository)}.{nameof(ReadEmailResponseListByTrackingUid)}"))
            {
                // The tracking uid is passed as the argument for the {0} placeholder rather than
                // spliced into the text. When nothing matches, the returned list is empty, never
                // null.
                var emailResponseList = new EmailResponseFactory(objectContext).Find(
                    "EmailTrackingUid = {0}",
                    emailTrackingUid);
                
                result.AddRange(emailResponseList.Select(MapToDto));
            }

            return result;
        }

        private EmailResponseDto MapToDto(EmailResponse emailResponse)
        {
            return new()
            {
                EmailResponseUid = emailResponse.EmailResponseUid,
                EmailTrackingUid = emailResponse.EmailTrackingUid,
                ResponseContent = emailResponse.ResponseContent,
            };
        }
    }
}

/*
 * Looks up email opt-out records by access code or by email address and returns the first match as
 * an EmailOptOutDto holding only the address and access code. Both lookups return null when
 * nothing matches. The email lookup can instead create the missing record: it fetches one
 * generated access code from a stored procedure, then creates and saves the record in a sibling
 * context before mapping it.
 */
using AppService.Core.Models.OptOut;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Linq;

namespace cyviRix.FrameworkBO.Util.Email
{
    public class EmailOptOutUtility : IEmailOptOutUtility
    {
        public EmailOptOutDto GetEmailOptOutFromAccessCode(ObjectContext objectContext, string accessCode)
        {
            var optOutFact = new OptOutFactory(objectContext);

            // If several records share this access code, only the first one returned is mapped.
            var optOutList = optOutFact.Find("AccessCode = {0}", accessCode);

            if (!optOutList.Any())
            {
                return null;
            }

            return mapOptOutToEmailOptOutDto(optOutList.First());
        }

        public EmailOptOutDto GetEmailOptOutFromEmailAddress(ObjectContext objectContext, string emailAddress, bool createIfNotExists)
        {
            var optOutFact = new OptOutFactory(objectContext);

            var optOutList = optOutFact.Find("EmailAddress = {0}", emailAddress);

            if (!optOutList.Any())
            {
                if (createIfNotExists)
                {
                    // The new record is built from the factory's context, which is also the
                    // context the sibling context is created from.
                    return CreateEmailOptOutFromEmailAddress(optOutFact.Context, emailAddress);
                }
                else
                {
                    return null;
                }
            }

            return mapOptOutToEmailOptOutDto(optOutList.First());
        }

        private EmailOptOutDto CreateEmailOptOutFromEmailAddress(ObjectContext objectContext, string emailAddress)
        {
            // we should use a sibling context here to create to avoid outer fails.

            using (ObjectContext siblingContext = objectContext.CreateSiblingContext())
            {
                // Asks the procedure for exactly one code; only the Value of the first returned
                // row becomes the access code.
                var codeList = siblingContext.FetchEntityList<NameValuePair>("GenerateAccessCode_Multiple", "@quantity", 1);

                if (!codeList.Any())
                {
                    // No record is created without a code, so a caller passing createIfNotExists
                    // true can still receive null.
                    return null;
                }

                var newOptOut = (new OptOutFactory(siblingContext)).CreateObject();

                newOptOut.EmailAddress = emailAddress;
                newOptOut.AccessCode = codeList.First().Value;

                // The record is saved before it is mapped, and the sibling context is disposed
                // when the using block ends.
                siblingContext.SaveChanges();

                return mapOptOutToEmailOptOutDto(newOptOut);
            }
        }

        private EmailOptOutDto mapOptOutToEmailOptOutDto(OptOut optOut)
        {
            var emailOptOutDto =
                new EmailOptOutDto()
                {
                    EmailAddress = optOut.EmailAddress,
                    AccessCode = optOut.AccessCode,
                };

            return emailOptOutDto;
        }
    }
}

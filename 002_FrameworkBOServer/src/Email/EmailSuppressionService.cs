/*
 * Builds a block status for each address from the email provider's unsubscribe data.
 * ReadBlockStatusAll walks the provider's address-to-reference-id dictionary and turns each
 * address's ids into a space-separated token of send-group numbers. It passes that token to
 * EmailStatusBlockService.BuildEmailBlockStatus. Ids are mapped back to send groups through the
 * unsubscribe group repository.
 */
using System;
using System.Collections.Generic;
using FrameworkBO.Server.Email.Interfaces;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using EmailBlockStatus = cyviRix.FrameworkBO.Services.Email.EmailBlockStatus;
using IEmailProviderSuppressionService = FrameworkBO.Server.Email.Interfaces.IEmailProviderSuppressionService;

namespace FrameworkBO.Server.Email
{
    public class EmailSuppressionService : IEmailSuppressionService
    {
        private readonly IEmailProviderSuppressionService _emailProviderSuppressionService;
        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;

        public EmailSuppressionService(
            IEmailProviderSuppressionService emailProviderSuppressionService,
            IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository
        )
        {
            _emailProviderSuppressionService = emailProviderSuppressionService;
            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
        }

        /// <summary>
        /// An address whose id list is empty is still included, with the status built from an empty
        /// token.
        /// </summary>
        public Dictionary<string, EmailBlockStatus> ReadBlockStatusAll()
        {
            var emailAddressToBlockStatusDict = new Dictionary<string, EmailBlockStatus>();
            foreach (var emailAddressAndUnsubscribeReferences in _emailProviderSuppressionService
                         .GetUnsubscribeDictionary())
            {
                var emailAddress = emailAddressAndUnsubscribeReferences.Key;
                var unsubscribeReferenceIds = emailAddressAndUnsubscribeReferences.Value;

                var blockToken = BuildBlockTokenFromUnsubscribeReferences(unsubscribeReferenceIds);
                var emailBlockStatus = EmailStatusBlockService.BuildEmailBlockStatus(blockToken);
                emailAddressToBlockStatusDict.Add(emailAddress, emailBlockStatus);
            }

            return emailAddressToBlockStatusDict;
        }

        /// <summary>
        /// Example: ids [0, 12], where 12 maps to a group whose send group value is 4, give
        /// "Unsubscribe 4". Id 0 skips the repository lookup, and an id with no matching group also
        /// yields "Unsubscribe". The leading space left by the concatenation is removed by the
        /// final Trim.
        /// </summary>
        public string BuildBlockTokenFromUnsubscribeReferences(List<int> unsubscribeReferenceIds)
        {
            var blockToken = string.Empty;
            foreach (var unsubscribeReferenceId in unsubscribeReferenceIds)
            {
                var notificationSendGroupString = "Unsubscribe";
                if (unsubscribeReferenceId != 0)
                {
                    var unsubscribeGroup =
                        _emailUnsubscribeGroupRepository.ReadByReferenceId(unsubscribeReferenceId.ToString());
                    if (unsubscribeGroup != null)
                    {
                        notificationSendGroupString =
                            Convert.ToInt32(unsubscribeGroup.NotificationSendGroup).ToString();
                    }
                }

                blockToken = blockToken + " " + notificationSendGroupString;
            }

            return blockToken.Trim();
        }
    }
}

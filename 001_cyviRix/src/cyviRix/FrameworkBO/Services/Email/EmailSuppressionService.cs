using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email
{
    /// <summary>
    /// Builds per-address block status from the provider's unsubscribe data, instead of from the
    /// local block token store.
    /// </summary>
    public class EmailSuppressionService : IEmailSuppressionService
    {
        private readonly IEmailProviderSuppressionService _emailProviderSuppressionService;
        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;

        public EmailSuppressionService(IEmailProviderSuppressionService emailProviderSuppressionService, IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository)
        {
            _emailProviderSuppressionService = emailProviderSuppressionService;
            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
        }

        /// <summary>
        /// Reads the block status associated with email addriesses
        /// </summary>
        /// <returns>a mapping between EmailAddress.Email to EmailBlockStatus</returns>
        public Dictionary<string, EmailBlockStatus> ReadBlockStatusAll()
        {
            var blockStatusDictionary = new Dictionary<string, EmailBlockStatus>();

            // (this call has been optimized to not call the external provider api more then once)
            var suppressionDictionary = _emailProviderSuppressionService.GetUnsubscribeDictionary();

            // turn unsubscribe data set from provider SDK into a block status map
            foreach (var kp in suppressionDictionary)
            {
                var emailAddress = kp.Key;
                var unsubscribeReferences = kp.Value;

                var blockToken = BuildBlockTokenFromUnsubscribeReferences(unsubscribeReferences);

                var emailBlockStatus = EmailStatusBlockService.BuildEmailBlockStatus(blockToken);

                // Add throws if the provider dictionary repeats an address key.
                blockStatusDictionary.Add(emailAddress, emailBlockStatus);
            }

            return blockStatusDictionary;
        }


        /// <summary>
        /// Turns provider reference ids into a space-separated token. A reference of 0, or one with
        /// no local group, becomes "Unsubscribe"; otherwise the group's enum value is used. For
        /// example, [0, 42→group 2] gives "Unsubscribe 2". An empty list gives "".
        /// </summary>
        internal string BuildBlockTokenFromUnsubscribeReferences(List<int> unsubscribeReferenceIds)
        {
            var blockToken = string.Empty;

            // we only are taking out from caller parameter, the specific PRM CLIAdmin - managed send groups
            foreach (var unsubscribeReferenceId in unsubscribeReferenceIds)
            {
                var blockTokenEntry = "Unsubscribe";
                if (unsubscribeReferenceId != 0)
                {
                    var emailUnsubscribeGroup = _emailUnsubscribeGroupRepository.ReadByReferenceId(unsubscribeReferenceId.ToString());
                    if (emailUnsubscribeGroup != null)
                    {
                        blockTokenEntry = Convert.ToInt32(emailUnsubscribeGroup.NotificationSendGroup).ToString();
                    }
                }
                blockToken += (" " + blockTokenEntry);
            }

            return blockToken.Trim();
        }
    }
}

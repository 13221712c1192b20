/*
 * Turns the stored block token of an email address into per-send-group sending permissions. The
 * token is tested with plain substring checks: the word Unsubscribe blocks every group, and a
 * group's number in the token blocks that group. ReadBlockStatusAll builds these permissions for
 * every distinct address in the repository, and EmailProviderSyncService compares the result with
 * the provider's data.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using EmailBlockStatus = cyviRix.FrameworkBO.Services.Email.EmailBlockStatus;
using EmailBlockStatusState = cyviRix.FrameworkBO.Services.Email.EmailBlockStatusState;

namespace FrameworkBO.Server.Email
{
    public class EmailStatusBlockService  : IEmailStatusBlockService
    {
        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;
        private readonly IEmailStatusBlockRepository _statusBlockRepository;
        private readonly ISendGridSuppressionService _sendGridSuppressionService;

        const string BlockTokenGlobalUnsubscribeString = "Unsubscribe";

        public EmailStatusBlockService(IEmailStatusBlockRepository statusBlockRepository, ISendGridSuppressionService sendGridSuppressionService, IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository)
        {
            _statusBlockRepository = statusBlockRepository;
            _sendGridSuppressionService = sendGridSuppressionService;
            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
        }

        public static EmailBlockStatus BuildEmailBlockStatus(string blockToken)
        {
            var result = new EmailBlockStatus();
            
            // A null token is replaced by a single space so the Contains checks below do not
            // throw. A space holds no marker, so every state ends up sendable.
            if (blockToken == null)
                blockToken = " ";

            result.BlockToken = blockToken;
            // Example: a token containing Unsubscribe makes canSendAll false. Every state,
            // including Undefined, then gets CanSend false whatever group numbers the token holds.
            bool canSendAll = !blockToken.Contains(BlockTokenGlobalUnsubscribeString);

            var sendGroupList = System.Enum.GetValues(typeof(NotificationSendGroup));

            foreach (var sendGroupEnum in sendGroupList)
            {
                var sendGroup = (NotificationSendGroup)sendGroupEnum;
                
                var state = new EmailBlockStatusState()
                {
                    NotificationSendGroup = sendGroup,
                    CanSend = canSendAll,
                    CanSendGroup = canSendAll
                };

                // One state is added per enum value. Undefined keeps the global result in both
                // flags. Any other group gets CanSendGroup from its own number, and CanSend only
                // when both the group and the address as a whole are allowed.
                if (sendGroup != NotificationSendGroup.Undefined)
                {
                    state.CanSendGroup = !blockToken.Contains(System.Convert.ToInt16(sendGroup).ToString());
                    state.CanSend = state.CanSendGroup && canSendAll;
                }

                result.StateList.Add(state);
            }

            return result;
        }

        public EmailBlockStatus ReadBlockStatus(string emailAddress)
        {
            var blockToken = _statusBlockRepository.ReadBlockToken(emailAddress);
            return BuildEmailBlockStatus(blockToken);
        }

        // For comparison with EmailBlockStatusProviderService
        public Dictionary<string, EmailBlockStatus> ReadBlockStatusAll()
        {
            var result = new Dictionary<string, EmailBlockStatus>();
            var emailList = _statusBlockRepository.ReadEmailListAll();
            
            foreach (var email in emailList)
            {
                // Addresses repeated in the repository list are read once. Each distinct address
                // costs one ReadBlockToken call.
                if (result.ContainsKey(email) == false)
                {
                    var blockStatus = ReadBlockStatus(email);
                    result.Add(email, blockStatus);
                }
            }
            return result;
        }
    }
}

/*
 * Turns a stored block token, a text holding send group numbers and possibly the word Unsubscribe,
 * into a per-send-group block status. The static builder parses the token, and the service reads
 * tokens per address from a repository and builds one status for each distinct address.
 * EmailBlockStatus keeps one state per NotificationSendGroup value and derives an overall master
 * state from their CanSend flags.
 */
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email
{
    public class EmailStatusBlockService : IEmailStatusBlockService
    {
        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;
        private readonly IEmailStatusBlockRepository _statusBlockRepository;
        private readonly ISendGridSuppressionService _sendGridSuppressionService;
        /// <summary>
        /// Any token containing this word blocks sending for every group.
        /// </summary>
        private const string BlockTokenGlobalUnsubscribeString = "Unsubscribe";

        public EmailStatusBlockService(IEmailStatusBlockRepository statusBlockRepository, ISendGridSuppressionService sendGridSuppressionService, IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository)
        {
            _statusBlockRepository = statusBlockRepository;
            _sendGridSuppressionService = sendGridSuppressionService;
            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
        }


        /// <summary>
        /// For example, token "Unsubscribe" gives CanSend false on every state. Token "2" blocks
        /// only the group whose value is 2 and leaves the other groups and the GlobalUnsubscribe
        /// state sendable.
        /// </summary>
        public static EmailBlockStatus BuildEmailBlockStatus(string blockToken)
        {
            var emailBlockStatus = new EmailBlockStatus();

            // make thie NEVER void or NEVER null
            if (blockToken == null)
            {
                // A null token becomes a single space, so the Contains calls below do not throw
                // and nothing matches, which leaves every group sendable.
                blockToken = " ";
            }
            emailBlockStatus.BlockToken = blockToken;

            // we only are taking out from caller parameter, the specific PRM CLIAdmin - managed send groups
            var hasGlobalUnsubscribe = blockToken.Contains(BlockTokenGlobalUnsubscribeString);

            // Builds one state per enum value, in enum order, so StateList covers every send
            // group.
            foreach (NotificationSendGroup notificationSendGroup in Enum.GetValues(typeof(NotificationSendGroup)))
            {
                var canSendGroup = true;

                var canSendIndividual = true;
                if (hasGlobalUnsubscribe)
                {
                    canSendIndividual = false;
                }

                // GlobalUnsubscribe keeps these initial values, so both of its flags only reflect
                // whether the global word is present.
                var blockState = new EmailBlockStatusState()
                {
                    NotificationSendGroup = notificationSendGroup,
                    CanSend = canSendIndividual,
                    CanSendGroup = canSendIndividual
                };

                if (notificationSendGroup != NotificationSendGroup.GlobalUnsubscribe)
                {
                    // A plain substring test on the group's number as text. CanSend for a regular
                    // group needs its own number to be absent and no global unsubscribe, while
                    // CanSendGroup reflects only its number.
                    canSendGroup = !blockToken.Contains(Convert.ToInt16(notificationSendGroup).ToString());
                    blockState.CanSendGroup = canSendGroup;
                    blockState.CanSend = canSendGroup && canSendIndividual;
                }

                emailBlockStatus.StateList.Add(blockState);
            }

            return emailBlockStatus;
        }


        /// <summary>
        /// Reads the block status associated with an email address
        /// </summary>
        public EmailBlockStatus ReadBlockStatus(string emailAddress)
        {
            // The repository token may be null; the builder handles that case.
            var blockToken = _statusBlockRepository.ReadBlockToken(emailAddress);

            // turn into a more usable dictionary
            var emailBlockStatus = BuildEmailBlockStatus(blockToken);

            return emailBlockStatus;
        }


        /// <summary>
        /// Reads the block status associated with email addriesses
        /// </summary>
        /// <returns>a mapping between EmailAddress.Email to EmailBlockStatus</returns>
        public Dictionary<string, EmailBlockStatus> ReadBlockStatusAll()
        {
            // One entry per distinct address: a repeated address from the repository is skipped,
            // since Dictionary.Add would throw on a second add.
            Dictionary<string, EmailBlockStatus> blockStatusDictionary = new Dictionary<string, EmailBlockStatus>();

            // these are our legacy messages  
            List<string> emailAddressList = _statusBlockRepository.ReadEmailListAll();
            foreach (string emailAddress in emailAddressList)
            {
                if (!blockStatusDictionary.ContainsKey(emailAddress))
                {
                    EmailBlockStatus emailBlockStatus = ReadBlockStatus(emailAddress);

                    blockStatusDictionary.Add(emailAddress, emailBlockStatus);
                }
            }
            return blockStatusDictionary;
        }
    }

    /// <summary>
    /// Represents the block state of an EmailAddress
    /// </summary>
    public class EmailBlockStatus
    {
        /// <summary>
        /// Internal, so outside callers get instances only from the builder; StateList starts
        /// empty.
        /// </summary>
        internal EmailBlockStatus()
        {
            StateList = new List<EmailBlockStatusState>();
        }

        public string EmailAddress { get; set; }

        /// <summary>
        /// Unblocked when every state can send, FullyBlocked when none can, otherwise
        /// PartiallyBlocked. An empty StateList keeps both flags true and counts as Unblocked,
        /// because that check comes first.
        /// </summary>
        public EmailBlockStatusMasterState MasterState
        {
            get
            {
                var canSendAll = true;
                var cantSendAll = true;
                foreach (var state in StateList)
                {
                    if (!state.CanSend)
                    {
                        canSendAll = false;
                    }
                    if (state.CanSend)
                    {
                        cantSendAll = false;
                    }
                }

                if (canSendAll)
                {
                    return EmailBlockStatusMasterState.Unblocked;
                }
                if (cantSendAll)
                {
                    return EmailBlockStatusMasterState.FullyBlocked;
                }

                return EmailBlockStatusMasterState.PartiallyBlocked;
            }
        }

        /// <summary>
        /// Gets Block Status State for given Notifcation Send Group or null
        /// </summary>
        public EmailBlockStatusState GetBlockStatusState(NotificationSendGroup notificationSendGroup)
        {
            // A linear scan that returns the first state for the group.
            foreach (var state in StateList)
            {
                if (state.NotificationSendGroup == notificationSendGroup)
                {
                    return state;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns list of asummed legacy unsubscribe states
        /// </summary>
        public List<EmailBlockStatusState> StateList { get; set; }

        /// <summary>
        /// The "original" transparent block token as persisted by persistence provider.
        /// </summary>
        public string BlockToken { get; set; }
    }

    /// <summary>
    /// One send group's result: CanSendGroup reflects only that group's entry in the token, while
    /// CanSend also includes the global unsubscribe.
    /// </summary>
    public class EmailBlockStatusState
    {
        public bool CanSend { get; set; }

        public bool CanSendGroup { get; set; }

        public NotificationSendGroup NotificationSendGroup { get; set; }
    }
}

/*
 * Reconciles local per-address email block states with the email provider's suppression data by
 * writing a status row for each difference it finds. SyncSendGridProvider reads both sides as
 * dictionaries keyed by email address and merges them into one set of target states. ApplyBlocks
 * then compares each target with the local state, send group by send group. Its only writes are
 * new rows through the status repository. Addresses the provider no longer lists get an
 * all-sendable target, so their local blocks show up as lifted.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using EmailBlockStatus = cyviRix.FrameworkBO.Services.Email.EmailBlockStatus;

namespace FrameworkBO.Server.Email
{
    public class EmailProviderSyncService : IEmailProviderSyncService
    {
        private readonly IEmailStatusRepository _emailStatusRepository;
        private readonly IEmailSuppressionService _emailSuppressionService;
        private readonly IEmailStatusBlockService _emailStatusBlockService;

        public EmailProviderSyncService(IEmailSuppressionService emailSuppressionService, 
            IEmailStatusBlockService emailStatusBlockService, IEmailStatusRepository emailStatusRepository)
        {
            _emailSuppressionService = emailSuppressionService;
            _emailStatusBlockService = emailStatusBlockService;
            _emailStatusRepository = emailStatusRepository;
        }

        /// <summary>
        /// A null override makes this query the provider. A non-null one is used as given, even
        /// when empty, and an empty one turns every locally blocked address into an Allowed row.
        /// </summary>
        public void SyncSendGridProvider(Dictionary<string, EmailBlockStatus> providerBlocksOverride)
        {
            var localBlocks = _emailStatusBlockService.ReadBlockStatusAll();
            var providerBlocks = providerBlocksOverride ?? _emailSuppressionService.ReadBlockStatusAll();

            var blocksToApply = CreateModifiedBlockStatusAllToApplyLocally(localBlocks, providerBlocks);
            ApplyBlocks(localBlocks, blocksToApply);
        }

        /// <summary>
        /// Every provider entry is copied first. Local addresses are added only when the provider
        /// dictionary lacks them, so the two loops never Add the same key twice.
        /// </summary>
        Dictionary<string, EmailBlockStatus> CreateModifiedBlockStatusAllToApplyLocally(Dictionary<string, EmailBlockStatus> localBlocks, Dictionary<string, EmailBlockStatus> providerBlocks)
        {
            Dictionary<string, EmailBlockStatus> createModifyBlocks = new Dictionary<string, EmailBlockStatus>();

            //copy provider status to collection
            foreach (var localBlockItem in providerBlocks)
            {
                createModifyBlocks.Add(localBlockItem.Key, localBlockItem.Value);
            }


            //add local blocks with nothing we dont want resets left behind
            foreach (var localBlockItem in localBlocks)
            {
                var emailKey = localBlockItem.Key;

                if (!providerBlocks.ContainsKey(emailKey))
                {
                    // The reset status has no Unsubscribe marker and no group number in its token,
                    // so BuildEmailBlockStatus marks every state as able to send.
                    var resetItem = EmailStatusBlockService.BuildEmailBlockStatus("");
                    createModifyBlocks.Add(emailKey, resetItem);
                }
            }

            return createModifyBlocks;
        }

        /// <summary>
        /// Despite the loop names, localStatusState holds the target (provider or reset) state and
        /// providerStatusState the current local one. A row is written only when the two disagree.
        /// An address with no local entry is compared against an all-sendable status, so provider
        /// blocks on it produce Prevented rows.
        /// </summary>
        void ApplyBlocks(Dictionary<string, EmailBlockStatus> localBlocks, Dictionary<string, EmailBlockStatus> blocksToApply)
        {
            foreach (var providerBlockItem in blocksToApply)
            {
                var email = providerBlockItem.Key;
                var providerBlockStatus = providerBlockItem.Value;

                var localBlockStatus = localBlocks.ContainsKey(email) ? localBlocks[email] : EmailStatusBlockService.BuildEmailBlockStatus("");

                foreach (var localStatusState in providerBlockStatus.StateList)
                {
                    var providerStatusState = localBlockStatus.GetBlockStatusState(localStatusState.NotificationSendGroup);

                    // The Undefined group stands for the address as a whole and is compared on
                    // CanSend. Its rows carry no group value, and continue keeps it from also
                    // being handled as a service group below.
                    if (localStatusState.NotificationSendGroup == NotificationSendGroup.Undefined)
                    {
                        if (localStatusState.CanSend && !providerStatusState.CanSend)
                        {
                            _emailStatusRepository.CreateEmailStatus(System.Guid.NewGuid(), System.Guid.Empty, email, EmailStatusEnum.UndDelivAllowedFromResync.ToString(), null, "From Resync", System.Guid.Empty);
                        }
                        else if (!localStatusState.CanSend && providerStatusState.CanSend)
                        {
                            _emailStatusRepository.CreateEmailStatus(System.Guid.NewGuid(), System.Guid.Empty, email, EmailStatusEnum.UndDelivPreventedFromResync.ToString(), null, "From Resync", System.Guid.Empty);
                        }
                        continue;
                    }

                    var coutcome = System.Convert.ToInt32(localStatusState.NotificationSendGroup).ToString();

                    // Example: for a group with value 2 that the target allows but local blocks,
                    // an UndelivServiceAllowedFromResync row with outcome "2" is written. The
                    // reverse gives the Prevented row, and equal states write nothing.
                    if (localStatusState.CanSendGroup && !providerStatusState.CanSendGroup)
                    {

                        _emailStatusRepository.CreateEmailStatus(System.Guid.NewGuid(), System.Guid.Empty, email, EmailStatusEnum.UndelivServiceAllowedFromResync.ToString(), coutcome, "From Resync", System.Guid.Empty);

                    }
                    else if (!localStatusState.CanSendGroup && providerStatusState.CanSendGroup)
                    {
                        _emailStatusRepository.CreateEmailStatus(System.Guid.NewGuid(), System.Guid.Empty, email, EmailStatusEnum.UndelivServicePreventedFromResync.ToString(), coutcome, "From Resync", System.Guid.Empty);
                    }

                }

            }
        }
    }
}

/*
 * Brings the locally stored per-email block status in line with the provider's block status by
 * writing a status record for every difference. SyncSendGridProvider reads the local dictionary
 * and takes the provider dictionary from the caller or from the suppression service. It merges
 * both into one set of target statuses and hands that set, together with the local dictionary, to
 * ApplyBlocks. Nothing local is edited in place; each change is recorded as a new row through the
 * status repository, tagged "From Resync".
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Repositories;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Interfaces;
using cyviRix.FrameworkBO.Services.Email.Models;

namespace cyviRix.FrameworkBO.Services.Email
{
    public class EmailProviderSyncService : IEmailProviderSyncService
    {
        /// <summary>
        /// Receives one new status row for each subscription change found; in this class it is the
        /// only thing written to.
        /// </summary>
        private readonly IEmailStatusRepository _emailStatusRepository;
        private readonly IEmailSuppressionService _emailSuppressionService;
        private readonly IEmailStatusBlockService _emailStatusBlockService;

        public EmailProviderSyncService(IEmailSuppressionService emailSuppressionService, IEmailStatusBlockService emailStatusBlockService, IEmailStatusRepository emailStatusRepository)
        {
            _emailSuppressionService = emailSuppressionService;
            _emailStatusBlockService = emailStatusBlockService;
            _emailStatusRepository = emailStatusRepository;
        }

        /// <summary>
        /// A null override reads the provider's list through the suppression service. A non-null
        /// dictionary, even an empty one, is used as the provider list as it stands. With an empty
        /// one, every local email is compared against a status from BuildEmailBlockStatus instead
        /// of provider data.
        /// </summary>
        public void SyncSendGridProvider(Dictionary<string, EmailBlockStatus> providerBlocksOverride)
        {
            var localBlocks = _emailStatusBlockService.ReadBlockStatusAll();
            var providerBlocks = providerBlocksOverride ?? _emailSuppressionService.ReadBlockStatusAll();
            var blocksToApply = CreateModifiedBlockStatusAllToApplyLocally(localBlocks, providerBlocks);
            ApplyBlocks(localBlocks, blocksToApply);
        }

        /// <summary>
        /// The result holds every provider entry unchanged, plus one entry built by
        /// BuildEmailBlockStatus for each local email the provider does not list, so emails known
        /// only locally are still compared in ApplyBlocks. Keys never collide in Add: provider keys
        /// are copied once, and local keys are added only when the provider lacks them.
        /// </summary>
        private Dictionary<string, EmailBlockStatus> CreateModifiedBlockStatusAllToApplyLocally(Dictionary<string, EmailBlockStatus> localBlocks, Dictionary<string, EmailBlockStatus> providerBlocks)
        {
            Dictionary<string, EmailBlockStatus> sendGridBlocks = new Dictionary<string, EmailBlockStatus>();

            foreach (var sendGridBlock in providerBlocks)
            {
                sendGridBlocks.Add(sendGridBlock.Key, sendGridBlock.Value);
            }

            foreach (var localBlock in localBlocks)
            {
                string emailToCheck = localBlock.Key;
                if (!providerBlocks.ContainsKey(emailToCheck))
                {
                    var newEmailBlockStatus = EmailStatusBlockService.BuildEmailBlockStatus("");
                    sendGridBlocks.Add(emailToCheck, newEmailBlockStatus);
                }
            }

            return sendGridBlocks;
        }

        private void ApplyBlocks(Dictionary<string, EmailBlockStatus> localBlocks, Dictionary<string, EmailBlockStatus> blocksToApply)
        {
            foreach (var blockToApply in blocksToApply)
            {
                var email = blockToApply.Key;
                var blockStatus = blockToApply.Value;
                // An email present only on the provider side is compared against a freshly built
                // status, so its changes are recorded as if it had no local entry.
                var localBlockStatus = localBlocks.ContainsKey(email) ? localBlocks[email] : EmailStatusBlockService.BuildEmailBlockStatus("");

                // Each state in the target status is matched to the local state for the same send
                // group; groups that appear only in the local status are not visited.
                foreach (var blockStatusState in blockStatus.StateList)
                {
                    var localBlockStatusState = localBlockStatus.GetBlockStatusState(blockStatusState.NotificationSendGroup);

                    // Global unsubscribe is judged on CanSend and written as Resubscribe or
                    // Unsubscribe without a group; every other group is judged on CanSendGroup.
                    // When target and local agree, nothing is written.
                    if (blockStatusState.NotificationSendGroup == Notifications.Models.NotificationSendGroup.GlobalUnsubscribe)
                    {
                        if ((blockStatusState.CanSend) && (!localBlockStatusState.CanSend))
                        {
                            _emailStatusRepository.CreateEmailStatus(Guid.NewGuid(), Guid.Empty, email, EmailStatusEnum.Resubscribe.ToString(), null, "From Resync", Guid.Empty, null);
                        }
                        else if ((!blockStatusState.CanSend) && (localBlockStatusState.CanSend))
                        {
                            _emailStatusRepository.CreateEmailStatus(Guid.NewGuid(), Guid.Empty, email, EmailStatusEnum.Unsubscribe.ToString(), null, "From Resync", Guid.Empty, null);
                        }
                    }
                    else
                    {
                        // The group is stored as its enum's integer value in text form, so a group
                        // whose value is 4 is written as "4".
                        var group = Convert.ToInt32(blockStatusState.NotificationSendGroup).ToString();
                        
                        if ((blockStatusState.CanSendGroup) && (!localBlockStatusState.CanSendGroup))
                        {
                            _emailStatusRepository.CreateEmailStatus(Guid.NewGuid(), Guid.Empty, email, EmailStatusEnum.Group_Resubscribe.ToString(), group, "From Resync", Guid.Empty, null);
                        }
                        else if ((!blockStatusState.CanSendGroup) && (localBlockStatusState.CanSendGroup))
                        {
                            _emailStatusRepository.CreateEmailStatus(Guid.NewGuid(), Guid.Empty, email, EmailStatusEnum.Group_Unsubscribe.ToString(), group, "From Resync", Guid.Empty, null);
                        }
                    }
                }
            }
        }
    }
}

using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;
using cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.Services.Email
{
    public class EmailUnsubscribeGroupService : IEmailUnsubscribeGroupService
    {
        private Dictionary<int, UnsubscribeGroupResponseContent_UnsubscribeGroup> _sendGridGroupCache;

        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;
        private readonly IUnsubscribeGroupService _unsubscribeGroupService;

        public EmailUnsubscribeGroupService(IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository, IUnsubscribeGroupService unsubscribeGroupService)
        {
            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
            _unsubscribeGroupService = unsubscribeGroupService;
        }

        /// <summary>
        /// Returns a list of SendGrid unsubscribe group references in our local database
        /// </summary>
        public Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto> ReadList()
        {
            var result = _emailUnsubscribeGroupRepository.ReadList();

            return result;
        }

        /// <summary>
        /// For each local group without a reference id, reuses a provider group with the same name
        /// and description, or creates a new one. Groups that already have a reference are left
        /// alone. Always returns false.
        /// </summary>
        public bool ActivateEmailProviderUnsubscribeGroups()
        {
            // fill in any missing reference entries (adopt from provider an appropriate one if maching one already exists)
            var emailUnsubscribeGroupDtoValueCollection = _emailUnsubscribeGroupRepository.ReadList().Values;
            foreach (var emailUnsubscribeGroup in emailUnsubscribeGroupDtoValueCollection)
            {
                if (string.IsNullOrEmpty(emailUnsubscribeGroup.ReferenceId))
                {
                    var adoptableContentId = GetIdOrRemoveBad(emailUnsubscribeGroup.Name, emailUnsubscribeGroup.Description);
                    if (adoptableContentId > 0)
                    {
                        _emailUnsubscribeGroupRepository.SetReferenceId(emailUnsubscribeGroup.EmailUnsubscribeGroupUid, adoptableContentId.ToString());
                        continue;
                    }

                    var createResponse = _unsubscribeGroupService.Create(emailUnsubscribeGroup.Name, emailUnsubscribeGroup.Description);
                    if (createResponse.Result.IsSuccess && createResponse.Content != null)
                    {
                        var content = createResponse.Content;
                        _emailUnsubscribeGroupRepository.SetReferenceId(emailUnsubscribeGroup.EmailUnsubscribeGroupUid, content.Id.ToString());
                    }
                }
            }

            // if we wish to remove unknown SendGrid Unsubscribe GROUP entries we can add iteration here.
            // The insurance we deliver to the customer is controlled by the block token.
            // We wouldn't want to remove a SendGrid group that another service is using.

            return false;
        }

        /// <summary>
        /// Loads the provider's group list once per instance. If that load fails, 0 is returned and
        /// the caller creates a new group. A group with the same name but a different description
        /// is deleted before 0 is returned, so the caller recreates it. Only the first name match
        /// is considered.
        /// </summary>
        private int GetIdOrRemoveBad(string name, string description)
        {
            if (_sendGridGroupCache == null)
            {
                var sendGridGroupListResponse = _unsubscribeGroupService.GetList();
                if (sendGridGroupListResponse.Result.IsSuccess)
                {
                    _sendGridGroupCache = sendGridGroupListResponse.Content.GetMapById();
                }
            }

            if (_sendGridGroupCache == null)
            {
                return 0;
            }

            foreach (var kp in _sendGridGroupCache)
            {
                if (kp.Value.Name == name)
                {
                    if (kp.Value.Description == description)
                    {
                        return kp.Key;
                    }
                    // bad pair match, remove it to duplicate our sortation
                    _unsubscribeGroupService.Delete(kp.Key);
                    return 0;
                }
            }

            return 0;
        }
    }
}

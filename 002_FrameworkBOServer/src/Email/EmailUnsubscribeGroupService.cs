/*
 * Keeps local unsubscribe group records in step with the unsubscribe groups held by SendGrid.
 * ActivateEmailProviderUnsubscribeGroups walks every local record and looks for a provider group
 * with the same name through GetIdOrRemoveBad. It then either saves that provider id as the
 * record's reference id, or creates a new provider group and saves its id. The provider list is
 * fetched once per service instance into _sendGridGroupCache, and each step is written to a nested
 * workflow log.
 */
using System.Collections.Generic;
using System.Linq;
using FrameworkBO.Server.Email.Providers.SendGrid.Interfaces;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;

namespace FrameworkBO.Server.Email
{
    public class EmailUnsubscribeGroupService : IEmailUnsubscribeGroupService
    {
        /// <summary>
        /// Provider groups keyed by id. It stays null until a list call succeeds, so a failed fetch
        /// is retried on the next lookup. Entries are not added or removed when this class creates
        /// or deletes provider groups.
        /// </summary>
        private Dictionary<int, UnsubscribeGroupResponseContent_UnsubscribeGroup> _sendGridGroupCache;
        private readonly IEmailUnsubscribeGroupRepository _emailUnsubscribeGroupRepository;
        private readonly IUnsubscribeGroupService _unsubscribeGroupService;

        public EmailUnsubscribeGroupService(IEmailUnsubscribeGroupRepository emailUnsubscribeGroupRepository,
            IUnsubscribeGroupService unsubscribeGroupService)
        {
            _emailUnsubscribeGroupRepository = emailUnsubscribeGroupRepository;
            _unsubscribeGroupService = unsubscribeGroupService;
        }

        public Dictionary<NotificationSendGroup, EmailUnsubscribeGroupDto> ReadList()
        {
            return _emailUnsubscribeGroupRepository.ReadList();
        }

        /// <summary>
        /// Always returns true. A failed creation shows only as a record left without a new
        /// reference id.
        /// </summary>
        public bool ActivateEmailProviderUnsubscribeGroups(WorkflowLog workflowLog)
        {
            var activateLog = WorkflowLog.Create("ActivateEmailProviderUnsubscribeGroups", workflowLog);
            
            // Get all unsubscribe groups and create SG Unsubscribe Group if none
            var unsubscribeGroupValues =
                _emailUnsubscribeGroupRepository.ReadList().Values;
            activateLog.Add($"unsubscribeGroupList.Any(): {unsubscribeGroupValues.Any()}",
                true);

            foreach (var emailUnsubscribeGroup in unsubscribeGroupValues)
            {
                var groupLog = WorkflowLog.Create("EmailUnsubscribeGroup: " + emailUnsubscribeGroup.Name,
                    activateLog);
              
                var sendGridId = GetIdOrRemoveBad(emailUnsubscribeGroup.Name, emailUnsubscribeGroup.Description,groupLog);
                groupLog.Add($"sendGridId: {sendGridId}",true);

                // A positive id means a provider group with the same name and description exists,
                // so nothing is created. The saved id is overwritten only when it differs or does
                // not parse.
                if (sendGridId > 0)
                {
                    var doReferenceIdsMatch = DoReferenceIdsMatch(emailUnsubscribeGroup, sendGridId);
                    groupLog.Add($"doReferenceIdsMatch: {doReferenceIdsMatch} (if true, continue)",true);
                    
                    // Save the id from sendgrid as the "referenceId" if different
                    if (!doReferenceIdsMatch)
                    {
                        _emailUnsubscribeGroupRepository.SetReferenceId(
                            emailUnsubscribeGroup.EmailUnsubscribeGroupUid,
                            sendGridId.ToString());
                    }

                    continue;
                }

                // Reached when no same-named group exists, when the provider list could not be
                // fetched, or when a same-named group with a different description was just
                // deleted.
                groupLog.Add("Creating New: " + emailUnsubscribeGroup.Name, true);
                var response = _unsubscribeGroupService.Create(
                    emailUnsubscribeGroup.Name,
                    emailUnsubscribeGroup.Description
                );
                // If creation fails or returns no content, the record keeps its previous reference
                // id.
                if (response.Result.IsSuccess && response.Content != null)
                {
                    var unsubscribeGroup = response.Content;
                    _emailUnsubscribeGroupRepository.SetReferenceId(
                        emailUnsubscribeGroup.EmailUnsubscribeGroupUid,
                        unsubscribeGroup.Id.ToString());
                }
            }

            return true;
        }

        /// <summary>
        /// Example: saved "17" with id 17 matches. Saved "17" with 18, saved "x", an empty saved
        /// id, or an id of 0 or less do not match.
        /// </summary>
        public static bool DoReferenceIdsMatch(EmailUnsubscribeGroupDto emailUnsubscribeGroup, int sendGridId)
        {
            if (string.IsNullOrEmpty(emailUnsubscribeGroup.ReferenceId))
            {
                return false;
            }
            
            if (sendGridId <= 0)
            {
                return false;
            }
            
            var savedReferenceId = 0;
            return int.TryParse(emailUnsubscribeGroup.ReferenceId, out savedReferenceId) && savedReferenceId == sendGridId;
        }

        /// <summary>
        /// Returns the provider id of the first group whose name equals the argument, if its
        /// description also matches; otherwise 0. A same-named group with a different description
        /// is deleted at the provider and 0 is returned, so the caller creates the group again.
        /// </summary>
        private int GetIdOrRemoveBad(string name,
            string description, WorkflowLog workflowLog)
        {
            var log = WorkflowLog.Create("GetIdOrRemoveBad", workflowLog);
            
            if (_sendGridGroupCache == null)
            {
                log.Add("_sendGridGroupCache is not set yet. fetching from service",true);

                var groupResponseList = _unsubscribeGroupService.GetList(log);
                if (!groupResponseList.Result.IsSuccess)
                {
                    log.Add("_unsubscribeGroupService.GetList response not successfull. _sendGridGroupCache not set.",true);   
                }

                if (groupResponseList.Result.IsSuccess)
                {
                    _sendGridGroupCache = groupResponseList.Content.GetMapById();
                }
            }

            // Without a provider list every group is treated as missing, so the caller tries to
            // create it.
            if(_sendGridGroupCache == null) return 0;

            foreach (var groupForCheck in _sendGridGroupCache)
            {
                // If a "Name" in SG is the same
                if (groupForCheck.Value.Name == name)
                {
                    // same name and description (continue)
                    if (groupForCheck.Value.Description == description)
                    {
                        return groupForCheck.Key;
                    }

                    // same name but different description (removeBad) (Only remove if descriptions are different. This is important for things like upgrading.)
                    _unsubscribeGroupService.Delete(groupForCheck.Key);
                    return 0;
                }
            }

            return 0;
        }
    }
}

/*
 * Wraps SendGrid suppression (unsubscribe) operations: each public method builds a request object
 * and passes it to _sendGridNorsaviaService.Process, along with the response type to return. Group
 * ids come from EmailUnsubscribeGroupDto.ReferenceId, converted to int. GetUnsubscribeDictionary
 * is the only method that combines calls: it fetches the global list and the group list, then
 * merges them into a map from each email address to its suppressed group ids, with 0 standing for
 * global suppression.
 */
using FrameworkBO.Server.Email.Providers.SendGrid.Interfaces;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests;
using cyviRix.Framework.Exceptions;
using cyviRix.FrameworkBO.Repositories.Interfaces;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email.Models;
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Services.Email;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    public class SendGridSuppressionService : cyviRix.FrameworkBO.Services.Email.Interfaces.ISendGridSuppressionService, 
        FrameworkBO.Server.Email.Interfaces.IEmailProviderSuppressionService
    {
        /// <summary>
        /// The only dependency and the only state; every request in this class goes through it.
        /// </summary>
        private readonly ISendGridNorsaviaService _sendGridNorsaviaService;
        public SendGridSuppressionService(
            ISendGridNorsaviaService sendGridNorsaviaService)
        {
            _sendGridNorsaviaService = sendGridNorsaviaService;
        }

        public SuppressionResponse_RecipientEmailWithCreated_List GetListGlobal()
        {
            var request = new SuppressionRequest_GetList();
            return _sendGridNorsaviaService.Process<SuppressionResponse_RecipientEmailWithCreated_List>(request);
        }
        public SuppressionResponse_RecipientEmailWithGroupDetailsList GetListGroup()
        {
            var request = new SuppressionRequest_GetListAllForGroups();
            return _sendGridNorsaviaService.Process<SuppressionResponse_RecipientEmailWithGroupDetailsList>(request);
        }
        /// <summary>
        /// Group entries are added first and global ones last, so 0 always ends the list. For
        /// example, if a@x is in groups 5 and 7 and also globally suppressed, the result is a@x:
        /// [5, 7, 0]. Entries with a null or empty Email are skipped. Ids are not de-duplicated, so
        /// a repeated email and group pair adds its id twice.
        /// </summary>
        public Dictionary<string, List<int>> GetUnsubscribeDictionary()
        {
            var unsubscribeDictionary = new Dictionary<string, List<int>>();
            var globalResult = GetListGlobal();
            // The global fetch is checked before the group fetch is made, so a global failure
            // throws EmailServiceException without calling the group endpoint. Content is not read
            // until both results have succeeded.
            if (!globalResult.Result.IsSuccess)
            {
                throw new EmailServiceException($"{nameof(SendGridSuppressionService)}.{nameof(GetUnsubscribeDictionary)} {nameof(GetListGlobal)} was not successfull");
            }

            var groupResult = GetListGroup();
            if (!groupResult.Result.IsSuccess)
            {
                throw new EmailServiceException($"{nameof(SendGridSuppressionService)}.{nameof(GetUnsubscribeDictionary)} {nameof(GetListGroup)} was not successfull");
            }

            // Emails are used as dictionary keys exactly as returned, so the lookup is
            // case-sensitive and addresses that differ only in letter case get separate entries.
            foreach (var groupEmail in groupResult.Content)
            {
                if (!string.IsNullOrEmpty(groupEmail.Email))
                {
                    if (!unsubscribeDictionary.ContainsKey(groupEmail.Email))
                    {
                        unsubscribeDictionary.Add(groupEmail.Email, new List<int>());
                    }
                    unsubscribeDictionary[groupEmail.Email].Add(groupEmail.GroupId);
                }
            }

            //  Add Global results to unsubscribe all
            foreach (var globalEmail in globalResult.Content)
            {
                if (!string.IsNullOrEmpty(globalEmail.Email))
                {
                    if (!unsubscribeDictionary.ContainsKey(globalEmail.Email))
                    {
                        unsubscribeDictionary.Add(globalEmail.Email, new List<int>());
                    }
                    //  Global unsubscribe = 0
                    unsubscribeDictionary[globalEmail.Email].Add(0);
                }
            }
            return unsubscribeDictionary;
        }
        /// <summary>
        /// unsubscribeGroup is dereferenced without a check, so it must not be null here, unlike in
        /// Create and Delete.
        /// </summary>
        public SuppressionResponse_RecipientEmails GetListGroupByGroup(EmailUnsubscribeGroupDto unsubscribeGroup)
        {
            // Convert.ToInt32 throws if ReferenceId cannot be converted to an int.
            var groupId = Convert.ToInt32(unsubscribeGroup.ReferenceId);
            // Uses the same request type as GetListGlobal, but the constructor that takes a group
            // id selects that group's list.
            var request = new SuppressionRequest_GetList(groupId);
            return _sendGridNorsaviaService.Process<SuppressionResponse_RecipientEmails>(request);
        }
        public SuppressionResponse_RecipientEmail GetGlobal(string emailAddress)
        {
            var request = new SuppressionRequest_Get(emailAddress, false);
            return _sendGridNorsaviaService.Process<SuppressionResponse_RecipientEmail>(request);
        }
        public SuppressionResponse_RecipientEmail Create(string emailAddress, EmailUnsubscribeGroupDto unsubscribeGroup)
        {
            // When unsubscribeGroup is null, groupId stays null, and the request is built with no
            // group.
            int? groupId = default;
            if (unsubscribeGroup != null)
            {
                groupId = Convert.ToInt32(unsubscribeGroup.ReferenceId);
            }
            var request = new SuppressionRequest_Create(emailAddress, groupId);
            return _sendGridNorsaviaService.Process<SuppressionResponse_RecipientEmail>(request);
        }
        public SuppressionResponse_None Delete(string emailAddress, EmailUnsubscribeGroupDto unsubscribeGroup)
        {
            // Resolves the group in the same way as Create, so a null unsubscribeGroup passes a
            // null groupId to the delete request.
            int? groupId = default;
            if (unsubscribeGroup != null)
            {
                groupId = Convert.ToInt32(unsubscribeGroup.ReferenceId);
            }
            var request = new SuppressionRequest_Delete(emailAddress, groupId);
            return _sendGridNorsaviaService.Process<SuppressionResponse_None>(request);
        }
    }
}

using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces
{
    /// <summary>
    /// https://sendgrid.com/docs/ui/account-and-settings/subscription-management/#unsubscribe-groups
    /// 
    /// Managing unsubscribe groups.
    /// https://sendgrid.com/docs/ui/account-and-settings/subscription-management/subscription-management-faq/#what-are-marketing-campaign-groups
    ///
    /// List of URLs to call:
    /// https://sendgrid.com/docs/API_Reference/Web_API_v3/subscription_management_groups.html
    /// </summary>
    public interface IUnsubscribeGroupService
    {
        /// <summary>
        /// Retrieve all unsubscribe groups for a user.
        /// </summary>
        /// <returns></returns>
        UnsubscribeGroupResponse_UnsubscribeGroupList GetList();

        /// <summary>
        /// Creates a new group.
        /// </summary>
        UnsubscribeGroupResponse_UnsubscribeGroup Create(string name, string description);

        /// <summary>
        /// Retrieves a unsubscribe group with the given id.
        /// </summary>
        UnsubscribeGroupResponse_UnsubscribeGroup Get(int referenceId);

        /// <summary>
        /// Edit a unsubscribe group.
        /// /groups/{group_id}
        /// </summary>
        UnsubscribeGroupResponse_UnsubscribeGroup Edit(int referenceId, string name, string description);

        /// <summary>
        /// Delete a unsubscribe group subscripion by unsubscribe group id.
        /// </summary>
        /// <param name="unsubscribeGroupId">The unique identifier of the unsubscribe group.</param>
        UnsubscribeGroupResponse_UnsubscribeGroupList Delete(int unsubscribeGroupId);
    }
}

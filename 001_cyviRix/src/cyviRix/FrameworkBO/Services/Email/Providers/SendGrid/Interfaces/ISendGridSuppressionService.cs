using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces
{
    /// <summary>
    /// Service model for working with blocking in chunks. 
    ///
    /// Service meta key reads off user name and api key from configuration. 
    /// 
    /// It describes which email addresses are blocked
    /// </summary>
    public interface ISendGridSuppressionService
    {
        /// <summary>
        /// Method will return a list of global blocks.
        /// </summary>
        /// <returns></returns>
        SuppressionResponse_RecipientEmailWithCreated_List GetListGlobal();

        /// <summary>
        /// Method will return a collection of object that have a list of
        /// unsubscribgroupids.
        /// </summary>
        /// <returns></returns>
        SuppressionResponse_RecipientEmailWithGroupDetailsList GetListGroup();

        /// <summary>
        /// Method will return a collection of emails that have been
        /// blocked for a group email. 
        /// </summary>
        /// <param name="unsubscribeGroup"></param>
        /// <returns></returns>
        SuppressionResponse_RecipientEmails GetListGroupByGroup(EmailUnsubscribeGroupDto unsubscribeGroup);

        /// <summary>
        /// Method will return details for specific email address
        /// </summary>
        /// <param name="emailAddress">Email address.</param>
        /// <returns></returns>
        SuppressionResponse_RecipientEmail GetGlobal(string emailAddress);

        /// <summary>
        /// Method will return details for specific email address
        /// </summary>
        /// <param name="emailAddress">Email address.</param>
        /// <param name="unsubscribeGroup">Unsubscribe group information.</param>
        /// <returns></returns>
        SuppressionResponse_RecipientEmail Create(string emailAddress, EmailUnsubscribeGroupDto unsubscribeGroup);

        /// <summary>
        /// Method will return details for specific email address
        /// </summary>
        /// <param name="emailAddress">Email address.</param>
        /// <param name="unsubscribeGroup">Unsubscribe group information.</param>
        /// <returns></returns>
        SuppressionResponse_None Delete(string emailAddress, EmailUnsubscribeGroupDto unsubscribeGroup);
    }
}

using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using System.Collections.Generic;

namespace FrameworkBO.Server.Email.Interfaces
{
    /// <summary>
    /// Reads suppression data from the email provider for the whole account.
    /// </summary>
    public interface IEmailProviderSuppressionService
    {
        /// <summary>
        /// get dictionary of all unsubscribe records for whole provider
        /// </summary>
        /// <returns>Dictionary where the key is email and the int is the all list of unsubscribe reference ids</returns>
        Dictionary<string, List<int>> GetUnsubscribeDictionary();
    }
}

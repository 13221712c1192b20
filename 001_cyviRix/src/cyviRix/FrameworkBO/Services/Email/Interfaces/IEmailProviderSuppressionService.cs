using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces
{
    /// <summary>
    /// Service for supported on the file suppression functionality concept for email providers.
    ///
    /// It requests email providers suppression list and provides a dictionary in format
    /// key - email address
    /// values - list of unsubscribe group ids from sendgrid
    ///
    /// In this format it can be consumend by internal logic for group unsubscription.
    /// </summary>
    public interface IEmailProviderSuppressionService
    {
        /// <summary>
        /// In this dictionary key represents email address and values unsubscription group ids from sendgrid.
        /// </summary>
        /// <returns></returns>
        Dictionary<string, List<int>> GetUnsubscribeDictionary();
    }
}

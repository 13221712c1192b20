using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Services.Email.Interfaces
{
    /// <summary>
    /// Provides information of whether the email provider is activated fully.
    /// </summary>
    public interface IIEmailProviderActivationService
    {
        /// <summary>
        /// Method checks for connection availablility to email provider service.
        /// </summary>
        /// <returns></returns>
        bool GetIsConnectionAvailable();

        /// <summary>
        /// This collection enlightens:
        /// - tenant, server and batch processor etc...
        /// </summary>
        Dictionary<string, string> Metadata { get; }

        /// <summary>
        /// Getes the reference for the unsubscribe groups
        /// </summary>
        /// <returns></returns>
        IEnumerable<string> GetUnsubscribeGroupReferences();

        /// <summary>
        /// Returns true, if the sytem has been activated
        /// </summary>
        /// <returns></returns>
        bool GetIsResponseSystemActivated();
    }
}

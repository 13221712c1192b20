using System.Collections.Generic;

namespace FrameworkBO.Server.Email.Interfaces
{
    /// <summary>
    /// Gathers what is needed to check and activate the email provider connection.
    /// </summary>
    public interface IIEmailProviderActivationService
    {
        /// <summary>
        /// Get with data that is required for email provide activation
        /// </summary>
        Dictionary<string, string> Metadata { get; }
        bool GetIsConnectionAvailable();
        IEnumerable<string> GetUnsubscribeGroupReferences(cyviRix.Framework.Reporting.WorkflowLog workflowLog = null);
        /// <summary>
        /// The workflow log is optional in every method of this interface and defaults to null.
        /// </summary>
        bool GetIsResponseSystemActivated(cyviRix.Framework.Reporting.WorkflowLog workflowLog = null);
    }
}

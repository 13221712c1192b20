using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Provides a WCF service interface to manage any chart-to-InteliChart message archive/deletion. This interface defines the available callable functions.
    /// </summary>
    [WcfDependencyInjection]
    public interface IIcDeleteMessageClientEndpoint
    {
        /// <summary>
        /// Sends an encrypted deletion message via SARA to the InteliChart cloud to delete a received message.
        /// </summary>
        /// <returns>
        /// A response message indicating if the send succeed/failed.
        /// </returns>
        IcDeleteMessageResponse DeleteMessage(IcDeleteMessageRequest request);
    }
}

using ApplicationServer.Interfaces;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.Interfaces
{
    /// <summary>
    /// Usage of structure map autoregistered class needs an interface
    /// </summary>
    public interface IPatientMarketingCommandFactory
    {
        /// <summary>
        /// Builds the send command straight from a staging request.
        /// </summary>
        ICommandWithActionResult CreateSendNotificationsToPatientCommand(
            BatchProcessStagingRequest batchProcessStagingRequest);
    }
}

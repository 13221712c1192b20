using Neo.Core;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace cyviRix.FrameworkBO.InteliChart.Payloads
{
    /// <summary>
    /// Sends one payload on demand. Each implementation has its own instance id.
    /// </summary>
    public interface IForcePayloadResendAction : IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Forces the sending of an individual payload independent of any flags that may be setup, such as being set
        /// to background/automated transmission only, for example.
        /// This method will queue the update.
        /// </summary>
        /// <param name="tip">Payload Parameters</param>
        /// <returns>Task Queue Identifier for Queued Requested</returns>
        int ForceResend(ObjectContext objectContext, IcTransactedIdentifierParameters tip);
    }
}

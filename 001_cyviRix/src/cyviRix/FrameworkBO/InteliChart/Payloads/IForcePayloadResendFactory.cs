/*
 * Declares a factory that chooses the resend action from transacted identifier parameters.
 */
using cyviRix.FrameworkBO.InteliChart.Models;

namespace cyviRix.FrameworkBO.InteliChart.Payloads
{
    public interface IForcePayloadResendFactory
    {
        IForcePayloadResendAction GetInstance(IcTransactedIdentifierParameters tip);
    }
}

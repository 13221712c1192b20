/*
 * WaitForLock and Release are separate calls with no token between them, so each caller has to
 * pair them itself, for example in try/finally.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public interface IIcWebClientThrottlingCache
    {
        void WaitForLock();

        void Release();

        IcWebClientThrottling GetWebClientThrottlingForUpdate();

        IcWebClientThrottling GetWebClientThrottlingReadOnly();
    }
}

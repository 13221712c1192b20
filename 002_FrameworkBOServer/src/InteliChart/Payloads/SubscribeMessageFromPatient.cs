/*
 * Builds a subscription payload for messages sent by patients. The constructor hands its injected
 * services to IcDelegateBase and only sets three fixed values.
 */
using System.Linq;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeMessageFromPatient : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public SubscribeMessageFromPatient(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            EndPoint = "message-from-patient";
            // Set to false here, as in every payload class in this group.
            RequiresTransactedIdentifier = false;
            // True marks the subscribing side; the unsubscribe classes set it false instead.
            IsSubscribe = true;
        }
    }
}

/*
 * Subscribes to the "self-registered-accounts" endpoint. IcDelegateBase supplies the behaviour,
 * and this constructor only sets the endpoint, the subscribe direction and the
 * transacted-identifier flag.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeSelfRegisteredAccountsRequests : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public SubscribeSelfRegisteredAccountsRequests(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // IsSubscribe true selects the subscribe direction, and no transacted identifier is
            // required for this message.
            EndPoint = "self-registered-accounts";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

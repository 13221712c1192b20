/*
 * Subscribes to the "primary-identification-data" endpoint. Request building is inherited from
 * IcDelegateBase, and the constructor only configures the endpoint and flags.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribePollPrimaryIdentificationData : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public SubscribePollPrimaryIdentificationData(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // UnsubscribePollPrimaryIdentificationData shares this endpoint. Only IsSubscribe
            // tells the two apart.
            EndPoint = "primary-identification-data";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

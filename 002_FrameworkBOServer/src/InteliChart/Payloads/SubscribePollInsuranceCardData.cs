/*
 * Subscribes to the "insurance-card-data" endpoint. The inherited IcDelegateBase builds the
 * request, and this class only sets the endpoint and the two flags.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribePollInsuranceCardData : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public SubscribePollInsuranceCardData(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // The same endpoint appears in UnsubscribePollInsuranceCardData, which sets
            // IsSubscribe to false.
            EndPoint = "insurance-card-data";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

/*
 * Unsubscribes from the "insurance-card-data" endpoint. The inherited IcDelegateBase builds the
 * request, and this constructor sets only the endpoint and flags.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class UnsubscribePollInsuranceCardData : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public UnsubscribePollInsuranceCardData(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // SubscribePollInsuranceCardData uses this endpoint too. Here IsSubscribe is false,
            // which selects the unsubscribe direction.
            EndPoint = "insurance-card-data";
            RequiresTransactedIdentifier = false;
            IsSubscribe = false;
        }
    }
}

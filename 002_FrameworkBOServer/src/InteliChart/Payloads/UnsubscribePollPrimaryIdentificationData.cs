/*
 * Unsubscribes from the "primary-identification-data" endpoint. IcDelegateBase provides the
 * behaviour, and the constructor only sets the endpoint and the two flags.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class UnsubscribePollPrimaryIdentificationData : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public UnsubscribePollPrimaryIdentificationData(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // SubscribePollPrimaryIdentificationData shares this endpoint. IsSubscribe false is
            // the only difference between the pair.
            EndPoint = "primary-identification-data";
            RequiresTransactedIdentifier = false;
            IsSubscribe = false;
        }
    }
}

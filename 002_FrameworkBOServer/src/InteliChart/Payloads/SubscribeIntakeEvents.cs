/*
 * Subscribes to the "patient-intake" endpoint. IcDelegateBase does all the work, and this
 * constructor only supplies its endpoint and flags.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeIntakeEvents : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public SubscribeIntakeEvents(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // UnsubscribeIntakeEvents shares this endpoint string. IsSubscribe true is the only
            // difference.
            EndPoint = "patient-intake";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

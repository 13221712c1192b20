/*
 * Unsubscribes from the "patient-intake" endpoint. Request building comes from IcDelegateBase, and
 * this class only configures it.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class UnsubscribeIntakeEvents : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public UnsubscribeIntakeEvents(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // SubscribeIntakeEvents shares this endpoint. IsSubscribe false is what makes this the
            // unsubscribe message.
            EndPoint = "patient-intake";
            RequiresTransactedIdentifier = false;
            IsSubscribe = false;
        }
    }
}

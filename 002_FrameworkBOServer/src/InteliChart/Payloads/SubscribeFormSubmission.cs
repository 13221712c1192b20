/*
 * Subscribes to the "form-submission" endpoint. All request building is inherited from
 * IcDelegateBase, and the constructor only sets its settings.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeFormSubmission : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public SubscribeFormSubmission(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // UnsubscribeFormSubmission uses the same endpoint. Only IsSubscribe differs between
            // the two.
            EndPoint = "form-submission";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

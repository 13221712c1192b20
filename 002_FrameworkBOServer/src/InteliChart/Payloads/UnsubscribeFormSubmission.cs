/*
 * Unsubscribes from the "form-submission" endpoint. IcDelegateBase does the work, and the
 * constructor only supplies its settings.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class UnsubscribeFormSubmission : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public UnsubscribeFormSubmission(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // SubscribeFormSubmission uses this same endpoint. Setting IsSubscribe to false is the
            // only difference.
            EndPoint = "form-submission";
            RequiresTransactedIdentifier = false;
            IsSubscribe = false;
        }
    }
}

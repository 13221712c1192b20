/*
 * Configures a subscription payload for statement requests on IcDelegateBase. The constructor
 * passes along the injected services and fixes the endpoint and two flags.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeStatementRequest : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public SubscribeStatementRequest(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // Only this string differs from the other subscription payloads, which share the same
            // flag values.
            EndPoint = "statement-request";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

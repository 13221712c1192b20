/*
 * Sets up an IcDelegateBase payload that subscribes to medication refill requests. The constructor
 * hands the four injected services to the base and assigns fixed values.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeMedRefillRequest : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public SubscribeMedRefillRequest(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // UnsubscribeMedRefillRequest targets this identical endpoint, so the two classes form
            // a pair that must change together.
            EndPoint = "med-refill-request";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

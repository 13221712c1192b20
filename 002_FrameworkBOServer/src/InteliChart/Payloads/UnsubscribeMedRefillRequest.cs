/*
 * Sets up the unsubscribing payload for medication refill requests. The constructor forwards its
 * four dependencies to IcDelegateBase and adds no behaviour.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class UnsubscribeMedRefillRequest : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public UnsubscribeMedRefillRequest(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            EndPoint = "med-refill-request";
            RequiresTransactedIdentifier = false;
            // The sole difference from SubscribeMedRefillRequest, which registers the identical
            // endpoint string.
            IsSubscribe = false;
        }
    }
}

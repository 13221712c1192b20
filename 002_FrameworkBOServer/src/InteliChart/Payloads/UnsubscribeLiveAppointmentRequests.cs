/*
 * Defines the payload that unsubscribes from live appointment requests. It hands its injected
 * services to IcDelegateBase and fixes the endpoint and two flags.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class UnsubscribeLiveAppointmentRequests : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public UnsubscribeLiveAppointmentRequests(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            EndPoint = "live-appointment-requests";
            RequiresTransactedIdentifier = false;
            // Flipped relative to SubscribeLiveAppointmentRequests; the endpoint above must stay
            // equal to the one set there.
            IsSubscribe = false;
        }
    }
}

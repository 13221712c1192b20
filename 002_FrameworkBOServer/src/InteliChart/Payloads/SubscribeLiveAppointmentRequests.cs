/*
 * Defines the subscribing payload for live appointment requests. It reuses IcDelegateBase
 * entirely, passing along the injected services and setting the endpoint and two flags.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeLiveAppointmentRequests : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public SubscribeLiveAppointmentRequests(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // Must match UnsubscribeLiveAppointmentRequests, which sets the same endpoint with
            // IsSubscribe false; note the plural form.
            EndPoint = "live-appointment-requests";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

/*
 * Declares a subscription payload on top of IcDelegateBase. Its constructor passes the four
 * injected services unchanged to the base constructor and then fixes three settings, so the class
 * adds no behaviour of its own.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeAppointmentRequest : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public SubscribeAppointmentRequest(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // UnsubscribeAppointmentRequest uses this same endpoint string, so a change here must
            // be made there too.
            EndPoint = "appointment-request";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

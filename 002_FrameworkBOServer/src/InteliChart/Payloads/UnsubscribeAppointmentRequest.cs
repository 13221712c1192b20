/*
 * Declares the unsubscribing payload for appointment requests. It forwards its four services to
 * IcDelegateBase and otherwise only sets fixed values.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class UnsubscribeAppointmentRequest : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public UnsubscribeAppointmentRequest(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            EndPoint = "appointment-request";
            RequiresTransactedIdentifier = false;
            // False is the only difference from SubscribeAppointmentRequest, which uses the same
            // endpoint string.
            IsSubscribe = false;
        }
    }
}

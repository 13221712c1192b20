/*
 * Configures the IcDelegateBase payload that removes the generic appointment request subscription.
 * The constructor passes its dependencies to the base and sets three values.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class UnsubscribeGenericAppointmentRequest : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public UnsubscribeGenericAppointmentRequest(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            EndPoint = "generic-appointment-request";
            RequiresTransactedIdentifier = false;
            // Only this false value distinguishes the class from
            // SubscribeGenericAppointmentRequest on the shared endpoint.
            IsSubscribe = false;
        }
    }
}

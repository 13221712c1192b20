/*
 * Configures an IcDelegateBase payload that subscribes to the generic appointment request
 * endpoint. The constructor forwards its four dependencies to the base unchanged and sets three
 * values.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeGenericAppointmentRequest : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public SubscribeGenericAppointmentRequest(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // Shared with UnsubscribeGenericAppointmentRequest, which differs only in IsSubscribe,
            // so both strings have to stay identical.
            EndPoint = "generic-appointment-request";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

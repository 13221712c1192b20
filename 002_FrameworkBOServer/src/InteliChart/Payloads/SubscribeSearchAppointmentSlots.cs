/*
 * Provides the subscribing payload for appointment slot searches. Everything beyond forwarding the
 * four services to IcDelegateBase and fixing three settings is left to the base.
 */
namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeSearchAppointmentSlots : IcDelegateBase, Interfaces.IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        public SubscribeSearchAppointmentSlots(cyviRix.FrameworkBO.Interfaces.IAppServerDbContext dbContextProvider, Interfaces.IPayloadBaseService payloadBaseService, cyviRix.FrameworkBO.ServerLogging.Interfaces.IInteliChartLogger logger, FrameworkBO.Server.Interfaces.InteliChart.IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // The endpoint string is the only setting that separates this class from the other
            // subscription payloads in this group.
            EndPoint = "search-appointment-slots";
            RequiresTransactedIdentifier = false;
            IsSubscribe = true;
        }
    }
}

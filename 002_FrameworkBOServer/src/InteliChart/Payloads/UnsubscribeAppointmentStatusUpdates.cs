/*
 * Unsubscribes from the "appointment-status" endpoint. All request building is inherited from
 * IcDelegateBase, and this constructor only sets the endpoint and flags.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class UnsubscribeAppointmentStatusUpdates : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public UnsubscribeAppointmentStatusUpdates(IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // IsSubscribe false selects the unsubscribe direction, and
            // RequiresTransactedIdentifier is turned off for this message.
            EndPoint = "appointment-status";
            RequiresTransactedIdentifier = false;
            IsSubscribe = false;
        }
    }
}

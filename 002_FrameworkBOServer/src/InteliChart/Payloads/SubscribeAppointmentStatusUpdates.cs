/*
 * Configures the shared delegate-subscription logic to send a subscribe request for the
 * appointment-status callback endpoint.
 */
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;

using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;


namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeAppointmentStatusUpdates : IcDelegateBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        public SubscribeAppointmentStatusUpdates(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IInteliChartSecurityService securityService)
            : base(dbContextProvider, payloadBaseService, logger, securityService)
        {
            // Endpoint name handed to the security service when the base class asks for the
            // callback URL.
            EndPoint = "appointment-status";
            RequiresTransactedIdentifier = false;// this event doesnt need these
            // True makes the base class gate the request on RequiresSubscription rather than
            // RequiresUnsubscription.
            IsSubscribe = true;
        }
    }
}

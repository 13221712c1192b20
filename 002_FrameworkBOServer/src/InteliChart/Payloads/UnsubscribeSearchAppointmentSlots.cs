/*
 * Sets up the shared delegate base to unsubscribe from the "search-appointment-slots" endpoint. It
 * clears the transacted-identifier requirement and sets IsSubscribe false, adding no logic beyond
 * these three settings.
 */
namespace FrameworkBO.Server.InteliChart.Payloads {
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

public class UnsubscribeSearchAppointmentSlots : IcDelegateBase, IInteliChartPayloads {
  public UnsubscribeSearchAppointmentSlots(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IInteliChartSecurityService securityService) 
	: base(dbContextProvider, payloadBaseService, logger, securityService) {
	EndPoint = "search-appointment-slots";
	RequiresTransactedIdentifier = false;
	IsSubscribe = false;
	}
  }
}

/*
 * Sets up the shared delegate base to unsubscribe from the "message-from-patient" endpoint. It
 * turns off the transacted-identifier requirement and marks the request as an unsubscribe, with no
 * behavior of its own.
 */
namespace FrameworkBO.Server.InteliChart.Payloads {
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

public class UnsubscribeMessageFromPatient : IcDelegateBase, IInteliChartPayloads {
  public UnsubscribeMessageFromPatient(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IInteliChartSecurityService securityService) 
	: base(dbContextProvider, payloadBaseService, logger, securityService) {
	EndPoint = "message-from-patient";
	RequiresTransactedIdentifier = false;
	IsSubscribe = false;
	}
  }
}

/*
 * Sets up the shared delegate base to unsubscribe from the "pending-referral-request" endpoint. It
 * clears the transacted-identifier requirement and sets IsSubscribe false, adding no logic beyond
 * these three settings.
 */
namespace FrameworkBO.Server.InteliChart.Payloads {
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

public class UnsubscribePendingReferralRequest : IcDelegateBase, IInteliChartPayloads {
  public UnsubscribePendingReferralRequest(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IInteliChartSecurityService securityService) 
	: base(dbContextProvider, payloadBaseService, logger, securityService) {
	EndPoint = "pending-referral-request";
	RequiresTransactedIdentifier = false;
	IsSubscribe = false;
	}
  }
}

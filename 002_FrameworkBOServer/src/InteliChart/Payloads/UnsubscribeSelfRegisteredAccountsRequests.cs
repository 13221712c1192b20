/*
 * Configures an unsubscribe payload for self-registered accounts on top of IcDelegateBase, which
 * supplies all of the sending behavior. The constructor only passes on its dependencies and sets
 * three base settings.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.Interfaces.InteliChart;

using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	/// <summary>
	/// UnsubscribeSelfRegisteredAccountsRequests
	/// Unsubscribe method for processing self registered accounts in Intelichart.
	/// </summary>
	public class UnsubscribeSelfRegisteredAccountsRequests : IcDelegateBase, IInteliChartPayloads
	{
		public UnsubscribeSelfRegisteredAccountsRequests(IAppServerDbContext dbContextProvider,
			IPayloadBaseService payloadBaseService,
			IInteliChartLogger logger,
			IInteliChartSecurityService securityService)
			: base(dbContextProvider, payloadBaseService, logger, securityService)
		{
			// This payload targets the self-registered-accounts endpoint, needs no transacted
			// identifier, and unsubscribes rather than subscribes.
			EndPoint = "self-registered-accounts";
			RequiresTransactedIdentifier = false;
			IsSubscribe = false;
		}
	}
}

/*
 * Handles the InteliChart authorization token. It returns its data, tests whether it has expired,
 * resets the fetched state, and fetches a new one, reporting a SendResponseResultType.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartAuthTokenService
	{
		IcAuthorizationTokenData GetAuthorizationTokenData();
		bool IsAuthorizationTokenExpired();
		void ResetAuthorizationTokenFetched();
		SendResponseResultType GetAuthTokenFromInteliChart();
	}
}

/*
 * Declares a token holder that is initialized asynchronously from an IValvivexConnectApiWrapper,
 * exposes the token string and an initialized flag, and disposes asynchronously.
 */
using System.Threading.Tasks;
using FrameworkBO.Server.Connect.Providers.VALVIVEX.Interfaces;

namespace FrameworkBO.Server.Connect.Providers.VALVIVEX
{
	public interface IValvivexAuthToken
	{
		string Token { get; }

		Task<bool> InitializeAsync(IValvivexConnectApiWrapper apiWrapper);

		bool IsIntialized { get; }

		Task<bool> DisposeAsync();
	}
}

/*
 * Declares three async jobs, each taking a log4net ILog and returning a bool result.
 */
using System.Threading.Tasks;
using log4net;

namespace FrameworkBO.Server.Connect
{
	public interface IValvivexConnectJobProcessor
	{
		Task<bool> ProcessUpcommingAppointmentsAsync(ILog log);
		Task<bool> ProcessStatusUpdatesAsync(ILog log);
		Task<bool> ProcessInitialSyncAsync(ILog log);

	}
}

/*
 * Sends a payload context over HTTP, returning a SendResponseResultType.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
	public interface IInteliChartHttpMessageService
	{
		SendResponseResultType SendPayload(PayloadContext payloadContext);
	}
}

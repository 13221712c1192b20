/*
 * Resolves InteliChart payload handlers from a processor DTO or a payload name. The name overload
 * also returns the processor key, with includeInactive defaulting to false.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IInteliChartPayloadFactory
	{
		IInteliChartPayloads GetInstance(IcProcessorDto payloadId);
		IInteliChartPayloads GetInstanceByName(string sendablePayload);
		(IInteliChartPayloads InteliChartPayloadEnum, IcProcessorDto processorKey) GetInstance(string sendablePayload, bool includeInactive= false);
	}
}

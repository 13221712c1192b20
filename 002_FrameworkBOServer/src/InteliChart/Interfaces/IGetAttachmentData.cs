/*
 * Requests attachment data. SendOnDemand returns a tuple naming the PayloadContext payloadContext
 * and the IcGetAttachmentDataResponse result.
 */
using FrameworkBO.Server.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
	public interface IGetAttachmentData
	{
		PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcGetAttachmentDataRequest request);
        (PayloadContext payloadContext, IcGetAttachmentDataResponse result) SendOnDemand(IcProcessorDto icProcessorDto, IcGetAttachmentDataRequest request);
    }
}

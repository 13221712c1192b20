/*
 * Unlike the two on-demand save contracts, SendOnDemand here takes the same typed
 * IcSendMessageToPatientRequest as CreatePayload rather than a string, and returns the context
 * with the response.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using System.ComponentModel.DataAnnotations;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface ISendMessageToPatient
    {
        PayloadContext CreatePayload(IcProcessorDto icProcessorDto, IcSendMessageToPatientRequest request);
        (PayloadContext payloadContext, IcSendMessageToPatientResponse result) SendOnDemand(IcProcessorDto icProcessorDto, IcSendMessageToPatientRequest request);
    }
}

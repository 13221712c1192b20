/*
 * Like IPayloadConfig, but the processor list takes no filter flags and there is no
 * delete-processor list.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Util;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IRequestPayloadConfig
    {
        IList<IcProcessorDto> GetProcessorList();
        IcProcessorDto GetProcessorConfig(string sendablePayload);
    }
}

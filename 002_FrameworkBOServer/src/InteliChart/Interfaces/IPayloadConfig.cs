/*
 * Reads processor configuration: a list of IcProcessorDto filtered by two flags, both defaulting
 * to false, a list of delete processors, and one IcProcessorDto looked up by payload name.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Util;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
    public interface IPayloadConfig
    {
        IList<IcProcessorDto> GetProcessorList(bool onlyPriority = false, bool includeInactive = false);
        IList<IcDeleteProcessorDto> GetDeleteProcessorList();
        IcProcessorDto GetProcessorConfig(string sendablePayload);
    }
}

/*
 * Declares access to processor configuration: a processor list filtered by two flags that are both
 * off by default, or one processor found by a sendable payload string.
 */
using FrameworkBO.Server.InteliChart.Models;
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public interface IPollingConfig
    {
        IList<IcProcessorDto> GetProcessorList(bool onlyPriority = false, bool includeInactive = false);
        IcProcessorDto GetProcessorConfig(string sendablePayload);
    }
}

using cyviRix.Framework.CustomAttributes;
using cyviRix.FrameworkBO.InteliChart;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces.ClientEndpoints
{
    /// <summary>
    /// Defines interface for client proxy to invoke granular commands to InteliChart SARA message log data and processing.
    /// </summary>
    [WcfDependencyInjection]
	public interface IIcClientMessageLoggerEndpoint
	{
        /// <summary>
        /// Return from selection with sorting, filtering and paging by Message and DateSent columns.
        /// </summary>
		List<IcMessageLogDto> SelectIcMessageLog(IcMessageLogSelectionCriteria criteria);

        /// <summary>
        /// Return all distinct message strings by count.
        /// </summary>
        List<(string Message, int Count)> GetDistinctListOfMessages();

        /// <summary>
        /// Returns the total count of messages.
        /// </summary>
	    int GetTotalCountOfMessages();
	}
}

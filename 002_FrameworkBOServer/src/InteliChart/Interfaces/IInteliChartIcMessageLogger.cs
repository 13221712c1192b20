/*
 * Writes, reads and purges the InteliChart message log. Entries come from a payload context,
 * explicit parameters, patient intake update errors or exceptions. Reads select entries by
 * criteria, give results per message type since a UTC time, list distinct messages as string and
 * int pairs, and total the count. CreateErrorMessage turns a stopwatch and per-type results into
 * text plus a flag marking it an error.
 */
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Util.Importing;
using cyviRix.FrameworkBO.InteliChart;
using cyviRix.FrameworkBO.InteliChart.Models;
using System;
using System.Collections.Generic;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.Interfaces
{
	public interface IInteliChartIcMessageLogger
	{
		void WriteTo_IcMessageLog(PayloadContext payloadContext);
		void WriteTo_IcMessageLog(CreateMessageLogParameters parameters);
		void WritePatientIntakeUpdateErrorToIcMessageLog(PayloadContext payloadContext, IIcPatientIntakeUpdateDto updateDto, Guid messageObjectId, string resultMessage);
		void PurgeIcMessageLog(int messageLogRetentionDays);
		List<IcMessageLogDto> SelectIcMessageLog(IcMessageLogSelectionCriteria criteria);
		(string message, bool isErrorMessage) CreateErrorMessage(System.Diagnostics.Stopwatch stopWatch, List<IcMessageLogResultsDto> resultsByMessageType);
		List<IcMessageLogResultsDto> SelectIcMessageLogResultsByMessageType(DateTime sinceUtc);
		List<ValueTuple<string, int>> GetDistinctListOfMessages();
		int GetTotalCountOfMessages();
		/// <summary>
		/// The category argument defaults to "Exception" when omitted.
		/// </summary>
		void WriteExceptionToIcMessageLog(string sendablePayload, Exception ex, string details, string category= "Exception");
		/// <summary>
		/// Returns a nullable bool using the given ObjectContext.
		/// </summary>
		bool? IsLastAuthenticationSuccessful(ObjectContext objectContext);
	}
}

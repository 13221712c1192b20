using Neo.Core;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Util
{
	public enum ActivityTypes
	{
		/// <summary>
		/// None is the default value zero, so an unset field reads as None.
		/// </summary>
		None,
		CheckinAndConsent,
		ParticipantCancel,
		EncounterCompleted
	}
}

namespace cyviRix.FrameworkBO.Util
{
	using cyviRix.Framework.Context;

	/// <summary>
	/// Send outbound Norsavia messages
	/// </summary>
	public interface INorsaviaClientUtil
	{
		/// <summary>
		/// Send a message to Norsavia.  Waits for a reply and returns this reply.
		/// </summary>
		/// <param name="context">The client context</param>
		/// <param name="outboundMsg">The message to send</param>
		string SendSyncNorsaviaMessage(IClientRuntimeContext context, string transmissionType, string outboundMsg);

		/// <summary>
		/// Send a message to Norsavia.  Waits for a reply and returns this reply.
		/// </summary>
		/// <param name="serverContext">The server context</param>
		/// <param name="outboundMsg">The message to send</param>
		string SendSyncNorsaviaMessage(PRMServerContext serverContext, string transmissionType, string outboundMsg);

		/// <summary>
		/// Send a message to Norsavia.  Waits for a reply and returns this reply.
		/// </summary>
		/// <param name="context">The client context</param>
		/// <param name="outboundMsg">The message to send</param>
		string SendSyncNorsaviaMessageWithTimeout(IClientRuntimeContext context, string transmissionType, string outboundMsg, int timeout);

		/// <summary>
		/// Send a message to Norsavia.  Waits for a reply and returns this reply.
		/// </summary>
		/// <param name="serverContext">The server context</param>
		/// <param name="outboundMsg">The message to send</param>
		string SendSyncNorsaviaMessageWithTimeout(PRMServerContext serverContext, string transmissionType, string outboundMsg, int timeout);
	}

	/// <summary>
	/// Check IsSupported first or pass false, because GetPageCount throws for an unknown mime type
	/// by default.
	/// </summary>
	public interface IDocumentPageCounter
	{
		bool IsSupported(string mimeType);
		/// <summary>
		/// With throwIfUnknownMimeType false, an unknown mime type does not throw, so the caller
		/// must handle whatever count comes back.
		/// </summary>
		int GetPageCount(byte[] content, string mimeType, bool throwIfUnknownMimeType = true);
	}

	public interface IDralerexTelehealthUsageRepository
	{
		/// <summary>
		/// Clear the existing rows for the record dates before Process writes new ones, or the same
		/// usage may be stored twice.
		/// </summary>
		void ClearExistingByDates(ObjectContext oc, UsageResourceRecordsDto usageResourceRecords);
		List<String> GetCategories(ObjectContext oc);
		DateTime[] GetDates(UsageResourceRecordsDto usageResourceRecords);
		void Process(ObjectContext oc, UsageResourceRecordsDto usageResourceRecordsDto);
	}
}

/*
 * Answers a request for a single statement document with a payload that carries the stored file
 * bytes. CreatePayload deserializes the JSON parameters and checks the statement id. It then loads
 * the StatementBatchDetail record and its Attachment through one object context and returns a
 * context holding the bytes. Each failed step returns at once with a locally rejected context
 * carrying its own message, so every path returns one context and later steps run only after
 * earlier ones succeed. Unlike the list-based payloads, it derives from IcRequestProcessorBase and
 * returns a context instead of appending to result details.
 */
using System;
using System.Net.Http;


using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;

using Neo.Core;
using Neo.Extensions;

using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class SaveStatementData : IcRequestProcessorBase, IInteliChartRequestProcessor
	{
		/// <summary>
		/// These are the rejection messages set on returned contexts; the not-found text is sent
		/// with the requested id appended.
		/// </summary>
		private const string RequestInvalid = "SaveStatementDataRequest invalid or missing";
		private const string _vendorStatementIdInvalid = "VendorStatementId missing or invalid";
		private const string _statementNotFound = "Statement not found, verify VendorStatementId";
		private const string _statementUnavailable = "Statement not found or unavailable";
		
		/// <summary>
		/// Opens the object context used for both the detail and the attachment reads.
		/// </summary>
		private readonly IAppServerDbContext DbContextProvider;

		public SaveStatementData(IAppServerDbContext dbContextProvider,
			IInteliChartWebClient inteliChartWebClient,
			IInteliChartLogger logger,
			IIcReviewDateService reviewDateService) : base(inteliChartWebClient, logger, reviewDateService)
		{
			DbContextProvider = dbContextProvider;
		}

		/// <summary>
		/// parameters is the raw JSON request. Any exception from Json.NET is logged and rejected,
		/// and input that deserializes to null, such as the literal null, is rejected separately.
		/// </summary>
		public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
		{
			SendStatementDataCreatePayloadParameters payloadParameters = null;
			try
			{
				payloadParameters = JsonConvert.DeserializeObject<SendStatementDataCreatePayloadParameters>(parameters);
			}
			catch (Exception ex)
			{
				var pc2 = new PayloadContext(icProcessorDto);
				Logger.Instance().Error($"{nameof(SaveStatementData)} failed to deserialize parameters: {ex.Message}");
				pc2.SetLocalRejected(RequestInvalid);
				return pc2;
			}

			if (payloadParameters is null)
			{
				var missingContext = new PayloadContext(icProcessorDto);
				Logger.Instance().Error($"{nameof(SaveStatementData)} {RequestInvalid}");
				missingContext.SetLocalRejected(RequestInvalid);
				return missingContext;
			}

			// The context opens only after parsing succeeds. The using declaration disposes it on
			// every return below, after both reads have used it.
			using var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation("CreatePayload", "D:\\TC_WorkDir\\39dbace913a8cc39\\ApplicationServer\\FrameworkBO.Server\\InteliChart\\Payloads\\BillPay\\SaveStatmentData.cs", 47), null);

			string errorMessage;
			// An empty id is rejected before any database read; GetStatementBatchDetail repeats
			// the check for its own callers.
			if (payloadParameters.VendorStatementId == Guid.Empty) // validate request
			{
				errorMessage = _vendorStatementIdInvalid;
				Logger.Instance().Error($"{nameof(SaveStatementData)} {errorMessage}");
				var invalidContext = new PayloadContext(icProcessorDto);
				invalidContext.SetLocalRejected(errorMessage);
				return invalidContext;
			}

			// retrieve StatementBatchDetail record
			var statementBatchDetail = GetStatementBatchDetail(objectContext, payloadParameters.VendorStatementId);
			// The pattern test rejects a null lookup and also binds sbd for the reads and
			// diagnostic below.
			if (!(statementBatchDetail is StatementBatchDetail sbd))
			{
				errorMessage = $"{_statementNotFound} ({payloadParameters.VendorStatementId})";
				Logger.Instance().Error($"{nameof(SaveStatementData)} {errorMessage}.");
				var notFoundContext = new PayloadContext(icProcessorDto);
				notFoundContext.SetLocalRejected(errorMessage);
				return notFoundContext;
			}

			// retrieve statement
			byte[] statement = null;
			(statement, errorMessage) = GetStatement(objectContext, sbd);
			if (statement is null)
			{
				var unavailableContext = new PayloadContext(icProcessorDto);
				unavailableContext.SetLocalRejected(errorMessage);
				return unavailableContext;
			}

			var saveStatementDataDto = new SaveStatementDataDto
			{
				VendorStatementId = payloadParameters.VendorStatementId.ToString(),
				Data = statement
			};

			// MessageObjectId is the requested id, which is the StatementBatchDetail key looked up
			// above; unlike the list payloads, no transacted identifiers are added.
			return new PayloadContext(icProcessorDto)
			{
				MessageObjectId = payloadParameters.VendorStatementId,
				DiagnosticMessage = CreateDiagnosticMessage(sbd),
				Payload = saveStatementDataDto
			};
		}

		/// <summary>
		/// Lists the detail uid, responsible party, attachment, statement date and on-demand flag
		/// for the log.
		/// </summary>
		private static string CreateDiagnosticMessage(StatementBatchDetail sbd)
		{
			return $"MessageObjectId({sbd.StatementBatchDetailUid}) " +
				$"AccountResponsibleParty({sbd.AccountResponsiblePartyUid} " +
				$"AttachmentUid({sbd.AttachmentUid}) " +
				$"StatementDate({sbd.StatementDate}) " +
				$"OnDemand({sbd.OnDemand})";
		}

        /// <summary>
        /// Wraps GetContent with the log entry and message for a missing document. The entry names
        /// both the detail uid and the attachment uid. An attachment whose data is null fails the
        /// byte[] test and counts as unavailable.
        /// </summary>
        private (byte[], string) GetStatement(ObjectContext objectContext, StatementBatchDetail sbd)
        {
            string errorMessage = null;

			var bytes = GetContent(objectContext, sbd.AttachmentUid);
			if (bytes is byte[])
			{
				return (bytes, null);
			}

			// failed to retrieve document
			errorMessage = _statementUnavailable;
			Logger.Instance().Error($"{nameof(SaveStatementData)} {errorMessage} {nameof(StatementBatchDetail)}({sbd.StatementBatchDetailUid}) {nameof(sbd.AttachmentUid)}({sbd.AttachmentUid})");
			return (null, errorMessage);
        }

        /// <summary>
        /// Returns null for an empty uid without querying. Otherwise it returns whatever GetObject
        /// yields, and CreatePayload treats anything that is not a StatementBatchDetail as not
        /// found.
        /// </summary>
        private StatementBatchDetail GetStatementBatchDetail(ObjectContext objectContext, Guid sbdUid)
        {
            if (sbdUid == Guid.Empty)
            {
                return null;
            }

            return ObjectContextExtensions.GetObject<StatementBatchDetail>(objectContext, sbdUid);
        }

        /// <summary>
        /// Returns the attachment's data, or null when the uid is empty or the lookup does not
        /// yield an Attachment.
        /// </summary>
        private byte[] GetContent(ObjectContext objectContext, Guid attachmentUid)
        {
            if (attachmentUid == Guid.Empty)
            {
                return null;
            }

            var sbdAttachment = ObjectContextExtensions.GetObject<Attachment>(objectContext, attachmentUid);
            if (sbdAttachment is Attachment attachment)
            {
                return attachment.AttachmentData;
            }

            return null;
        }
    }
}

/*
 * Records in IcTransacted what happened to a sent payload, through IIcTransactedService.
 * UpdateReviewDate is the entry point: it picks a delete path, a delete-sent path or a review-date
 * path, copies any returned row UID onto the payload context, and then logs the entry. Each path
 * opens its own object context and branches on how many transacted identifiers the context
 * carries. One or two identifiers are handled. Any other count either returns quietly or logs,
 * writes an error row and throws DeveloperException, depending on transactedIdentifierRequired.
 */
using System.Linq;
using System;
using System.Collections.Generic;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

using cyviRix.Framework.Exceptions;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class IcReviewDateService : IIcReviewDateService
	{
		/// <summary>
		/// Only messages in these categories, matched without regard to case, are marked rejected
		/// when the server answers BadRequest; see SetRejectReasonIfBadRequest.
		/// </summary>
		private static readonly List<string> CategoriesToRejectIfBadRequest = new List<string>()
		{
			"BootstrapClinicalData"
			, "BootstrapReferenceData"
		};

		private readonly IIcTransactedService _icTransactedService;
		private readonly IAppServerDbContext _dbContextProvider;
		private readonly IInteliChartLogger _logger;

		public IcReviewDateService(
			IAppServerDbContext dbContextProvider,
			IIcTransactedService icTransactedService,
			IInteliChartLogger logger)
		{
			_dbContextProvider = dbContextProvider;
			_icTransactedService = icTransactedService;
			_logger = logger;
		}

		/// <summary>
		/// Record in the IcTransacted table that the request was rejected, or approved.
		/// </summary>
		public void UpdateReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime, bool transactedIdentifierRequired)
		{
			// This stays null on the delete path and whenever a record method skips writing, so an
			// IcTransactedUid already on the context is kept.
			Guid? icTransactedUid = null;
			// DeleteReviewDate is called with transactedIdentifierRequired left at true, so an
			// identifier count other than one or two throws here.
			if (IsDelete(payloadContext) && payloadContext.SendResult == SendResponseResultType.Success)
			{
				DeleteReviewDate(payloadContext);
			}
			else if (payloadContext.MarkIcTransactedDeleteSent && payloadContext.SendResult == SendResponseResultType.Success)
			{
				icTransactedUid = RecordTransactedDeleteSent(payloadContext, transmittedDateTime, true, transactedIdentifierRequired);
			}
			else
			{
				// This branch takes every remaining case, including failed sends, and
				// RecordReviewDate decides whether they are written.
				icTransactedUid = RecordReviewDate(payloadContext, transmittedDateTime, transactedIdentifierRequired);
			}

			if (icTransactedUid != null)
			{
				payloadContext.IcTransactedUid = icTransactedUid.Value;
			}

			// Logging runs on every path that returns normally, whether or not a row UID was set.
			LogTransactedEntry(payloadContext);
		}

		/// <summary>
		/// Update IcTransacted to record the transmitted date
		/// </summary>
		public Guid? RecordReviewDate(PayloadContext payloadContext, DateTime transmittedDateTime, bool transactedIdentifierRequired)
		{
			// An accepted payload whose send failed is written only if SetRejectReasonIfBadRequest
			// marks it rejected. Because of short-circuit evaluation, that call and its side
			// effect happen only when the first two conditions hold. Example: accepted,
			// TryAgainLater, category BootstrapClinicalData, status 500, no failure in the
			// response data gives null and nothing is written.
			if (payloadContext.IsAccepted
				&& payloadContext.SendResult != SendResponseResultType.Success
				&& !SetRejectReasonIfBadRequest(payloadContext))
			{
				return null;
			}

			// The using declaration disposes the context when the method exits, including when it
			// throws.
			using var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
			Guid icTransactedUid;
			
			// With two identifiers, the ApiName comes only from the first; the second adds just
			// its table and UID. A null entry becomes an empty string and Guid.Empty.
			switch (payloadContext.TransactedIdentifiers.Count)
			{
				case 1:
					icTransactedUid = _icTransactedService.SetIcTransactedReviewed(objectContext
						, payloadContext.TransactedIdentifiers[0]?.ApiName ?? string.Empty
						, transmittedDateTime
						, payloadContext.LocalRejectReason
						, payloadContext.TransactedIdentifiers[0]?.TableName ?? string.Empty
						, payloadContext.TransactedIdentifiers[0]?.Uid ?? Guid.Empty);
					break;

				case 2:
					icTransactedUid = _icTransactedService.SetIcTransactedReviewed(objectContext
						, payloadContext.TransactedIdentifiers[0]?.ApiName ?? string.Empty
						, transmittedDateTime
						, payloadContext.LocalRejectReason
						, payloadContext.TransactedIdentifiers[0]?.TableName ?? string.Empty
						, payloadContext.TransactedIdentifiers[0]?.Uid ?? Guid.Empty
						, payloadContext.TransactedIdentifiers[1]?.TableName ?? string.Empty
						, payloadContext.TransactedIdentifiers[1]?.Uid ?? Guid.Empty);
					break;

				default:
					// A count of zero, or more than two, is tolerated only when identifiers are
					// not required.
					if (!transactedIdentifierRequired)
					{
						return null;
					}

					string message = "RecordSaveTransmitDate requires at least one TransactedIdentifier " + payloadContext.MessageName;
					_logger.Instance().Error(message);
					// An error row is written with MessageName as the API name, but the exception
					// below is thrown before the SaveChanges call further down.
					_icTransactedService.SetIcTransactedReviewed(objectContext
						, payloadContext.MessageName
						, transmittedDateTime
						, "Error"
						, "Unknown"
						, Guid.Empty);

					throw new DeveloperException(message);
			}

			// This commits the review row written through this context, and only then is its UID
			// returned.
			objectContext.SaveChanges();
			return icTransactedUid;
		}

		/// <summary>
		/// Returns true if SetRejected was called
		/// </summary>
		private static bool SetRejectReasonIfBadRequest(PayloadContext payloadContext)
		{
			// The first rule needs both a listed category and a BadRequest status. It prefers the
			// failure message from the response data and falls back to a fixed text.
			if (CategoriesToRejectIfBadRequest.Any(s => string.Equals(s, payloadContext.MessageCategory, StringComparison.OrdinalIgnoreCase))
				&& payloadContext.StatusCode == System.Net.HttpStatusCode.BadRequest)
			{
				if (payloadContext.IsFailureInResponseData && !string.IsNullOrEmpty(payloadContext.FailureInResponseDataMessage))
				{
					payloadContext.SetLocalRejected(payloadContext.FailureInResponseDataMessage);
				}
				else
				{
					payloadContext.SetLocalRejected("BadRequest - Invalid data or missing required data.");
				}

				return true;
			}

			// The second rule applies to any category and status when the response data reports a
			// failure. The reason text is chosen the same way as in the first rule.
			if (payloadContext.IsFailureInResponseData)
			{
				if (payloadContext.IsFailureInResponseData && !string.IsNullOrEmpty(payloadContext.FailureInResponseDataMessage))
				{
					payloadContext.SetLocalRejected(payloadContext.FailureInResponseDataMessage);
				}
				else
				{
					payloadContext.SetLocalRejected("BadRequest - Invalid data or missing required data.");
				}

				return true;
			}

			// Returning false makes RecordReviewDate skip the write for an accepted payload whose
			// send failed.
			return false;
		}

		/// <summary>
		/// Update IcTransacted to delete the saved TransmitDate
		/// </summary>
		public void DeleteReviewDate(PayloadContext payloadContext, bool transactedIdentifierRequired = true)
		{
			// A delete is applied only after a successful send; any other result leaves the row in
			// place.
			if (payloadContext.SendResult != Models.SendResponseResultType.Success)
			{
				return;
			}

			using var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());

			switch (payloadContext.TransactedIdentifiers.Count)
			{
				case 1:
					if (string.IsNullOrEmpty(payloadContext.TransactedIdentifiers[0]?.ApiName))
					{
						throw new ArgumentException("DeleteTransmitDate requires ApiName for table: " + payloadContext.TransactedIdentifiers[0]?.TableName);
					}

					_icTransactedService.DeleteIcTransactedRow(objectContext
						, payloadContext.TransactedIdentifiers[0]?.ApiName ?? string.Empty
						, payloadContext.TransactedIdentifiers[0]?.TableName ?? string.Empty
						, payloadContext.TransactedIdentifiers[0]?.Uid ?? Guid.Empty);
					break;

				case 2:
					// Both identifiers need an ApiName. The message names the first one that lacks
					// it; for example, if only the second is empty, it names the second table.
					if (string.IsNullOrEmpty(payloadContext.TransactedIdentifiers[0]?.ApiName) || string.IsNullOrEmpty(payloadContext.TransactedIdentifiers[1]?.ApiName))
					{
						string message = string.IsNullOrEmpty(payloadContext.TransactedIdentifiers[0]?.ApiName)
							? "DeleteTransmitDate requires ApiName for table: " + payloadContext.TransactedIdentifiers[0]?.TableName
							: "DeleteTransmitDate requires ApiName for table: " + payloadContext.TransactedIdentifiers[1]?.TableName;
						throw new ArgumentException(message);
					}

					_icTransactedService.DeleteIcTransactedRow(objectContext
						, payloadContext.TransactedIdentifiers[0]?.ApiName ?? string.Empty
						, payloadContext.TransactedIdentifiers[0]?.TableName ?? string.Empty
						, payloadContext.TransactedIdentifiers[0]?.Uid ?? Guid.Empty
						, payloadContext.TransactedIdentifiers[1]?.TableName ?? string.Empty
						, payloadContext.TransactedIdentifiers[1]?.Uid ?? Guid.Empty);

					break;

				default:
					// When identifiers are optional, a missing or unexpected count deletes nothing
					// and returns silently.
					if (!transactedIdentifierRequired)
					{
						return;
					}

					var msg = "DeleteTransmitDate requires at least one TransactedIdentifier " + payloadContext.MessageName;
					_logger.Instance().Error(msg);

					throw new DeveloperException(msg);
			}
		}

		/// <summary>
		/// Update IcTransacted to record the Transmitted date and that a DELETE was Sent
		/// </summary>
		private Guid? RecordTransactedDeleteSent(PayloadContext payloadContext, DateTime transmittedDateTime, bool deleteSent, bool transactedIdentifierRequired)
		{
			// Unlike RecordReviewDate, no BadRequest rule is applied here: an accepted payload
			// whose send failed is always skipped.
			if (payloadContext.IsAccepted && payloadContext.SendResult != Models.SendResponseResultType.Success)
			{
				return null;
			}

			using var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
			Guid icTransactedUid;

			switch (payloadContext.TransactedIdentifiers.Count)
			{
				case 1:
					// UpdateReviewDate always passes true for deleteSent.
					icTransactedUid = _icTransactedService.SetIcTransactedDeleteSent(objectContext
						, payloadContext.TransactedIdentifiers[0]?.ApiName ?? string.Empty
						, transmittedDateTime
						, deleteSent
						, payloadContext.TransactedIdentifiers[0]?.TableName ?? string.Empty
						, payloadContext.TransactedIdentifiers[0]?.Uid ?? Guid.Empty);

					break;

				case 2:
					icTransactedUid = _icTransactedService.SetIcTransactedDeleteSent(objectContext
						, payloadContext.TransactedIdentifiers[0]?.ApiName ?? string.Empty
						, transmittedDateTime
						, deleteSent
						, payloadContext.TransactedIdentifiers[0]?.TableName ?? string.Empty
						, payloadContext.TransactedIdentifiers[0]?.Uid ?? Guid.Empty
						, payloadContext.TransactedIdentifiers[1]?.TableName ?? string.Empty
						, payloadContext.TransactedIdentifiers[1]?.Uid ?? Guid.Empty);

					break;

				default:
					if (!transactedIdentifierRequired)
					{
						return null;
					}

					string message = "RecordTransmitted requires at least one TransactedIdentifier " + payloadContext.MessageName;
					_logger.Instance().Error(message);
					// The error path writes a review row, not a delete-sent row, before it throws.
					_icTransactedService.SetIcTransactedReviewed(objectContext
						, payloadContext.MessageName
						, transmittedDateTime
						, "Error"
						, "Unknown"
						, Guid.Empty);

					throw new DeveloperException(message);
			}

			objectContext.SaveChanges();
			return icTransactedUid;
		}

		private bool IsDelete(PayloadContext payloadContext)
		{
			return payloadContext.DeleteIcTransacted;
		}

		/// <summary>
		/// Accepted and rejected payloads are logged at debug level; only the rejected message adds
		/// LocalRejectReason.
		/// </summary>
		private void LogTransactedEntry(PayloadContext payloadContext)
		{
			var transactedIdentifiers = FormatIdentifiers(payloadContext.TransactedIdentifiers);
			if (payloadContext.IsAccepted)
			{
				_logger.Instance().DebugFormat("Accepted Payload {0} IcTransacted: {1}  MessageObjectId: {2} Identifiers {3}"
					, payloadContext.MessageName
					, payloadContext.IcTransactedUid
					, payloadContext.MessageObjectId
					, transactedIdentifiers);
			}
			else
			{
				_logger.Instance().DebugFormat("Rejected Payload {0} IcTransacted: {1}  MessageObjectId: {2} Identifiers {3} Local LocalRejectReason {4}"
					, payloadContext.MessageName
					, payloadContext.IcTransactedUid
					, payloadContext.MessageObjectId
					, transactedIdentifiers
					, payloadContext.LocalRejectReason);
			}
		}

		/// <summary>
		/// Example: two identifiers give "Person : {uid1} | Address : {uid2}", and an empty list
		/// gives an empty string.
		/// </summary>
		private string FormatIdentifiers(IEnumerable<TransactedIdentifier> transactedIdentifiers)
		{
			string formatted = string.Empty;

			foreach (var identifier in transactedIdentifiers)
			{
				if (!string.IsNullOrEmpty(formatted))
				{
					formatted += " | ";
				}

				formatted += $"{identifier.TableName} : {identifier.Uid}";
			}

			return formatted;
		}
	}
}

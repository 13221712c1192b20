/*
 * Builds save payloads that describe each out-of-date statement and appends one context per row to
 * the shared result details srd. CreatePayloads loads the rows through GetOutOfDateList and passes
 * any to the inherited MapAndAddPayloads. MapAndAddPayload fills the metadata DTO, and
 * CreateAndAddPayloadFailure records a rejected context with no payload. Both paths key the
 * context by AttachmentUid, tag the patient and the StatementBatchDetail uid as transacted
 * identifiers, and skip rows of any other type without adding anything. The StatementBatchDetail
 * uid sent as VendorStatementId is the id that SaveStatementData expects when statement bytes are
 * requested.
 */
using System;
using System.IO;

using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;

using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;

using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class SaveStatementMetaData : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
	{
		/// <summary>
		/// Supplies the practice id for each DTO; it is requested per row.
		/// </summary>
		private readonly IVendorPracticeIdService _vendorPracticeIdService;

		public SaveStatementMetaData(IAppServerDbContext dbContextProvider,
									IPayloadBaseService payloadBaseService,
									IInteliChartLogger logger,
									IVendorPracticeIdService vendorPracticeIdService,
									IInteliChartIcMessageLogger inteliChartIcMessageLogger) :
									base(dbContextProvider,
										 payloadBaseService,
										 logger,
										 inteliChartIcMessageLogger)
		{
			_vendorPracticeIdService = vendorPracticeIdService;
		}

		public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
		{
			var (statementMetaDataList, srd) = GetOutOfDateList<StatementMetaDataOutOfDateDto>(icProcessorDto);

			if (statementMetaDataList is null || statementMetaDataList.Count == 0)
			{
				return srd;
			}

			MapAndAddPayloads(icProcessorDto,
							  icDeleteProcessorDto: null,
							  srd,
							  statementMetaDataList);

			return srd;
		}

		public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto,
												 IcDeleteProcessorDto icDeleteProcessorDto,
												 InteliChartSendResultDetails srd,
												 T viewObject)
		{
			// A type test stands in for a cast, so a row of another type adds nothing to srd, not
			// even a rejected context.
			if (!(viewObject is StatementMetaDataOutOfDateDto dto))
			{
				return;
			}

			var statementId = dto.StatementBatchDetailUid;

			// The statement start and end dates are the oldest and newest charge dates, passed
			// unchanged. VendorModifyDate is the statement date formatted by
			// StandardFormatNoMillis.
			var statementMetaData = new SaveStatementMetaDataDto
			{
				VendorPersonId = dto.PersonUid.ToString(),
				VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
				VendorStatementId = statementId.ToString(),
				AccountNumber = dto.AccountNumber,
				FileName = dto.FileName,
				StatementDescription = dto.Description,
				StatementStartDate = dto.OldestChargeDate,
				StatementEndDate = dto.NewestChargeDate,
				VendorModifyDate = DateHelper.StandardFormatNoMillis(dto.StatementDate)
			};

			// The message object is the attachment, while the statement detail travels only as
			// VendorStatementId and an identifier.
			var previews = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = dto.AttachmentUid,
				DiagnosticMessage = CreateDiagnosticMessage(dto),
				Payload = statementMetaData
			};

			previews.AddTransactedIdentifier(previews.MessageName, "Patient", dto.PersonUid);
			previews.AddTransactedIdentifier(previews.MessageName, nameof(StatementBatchDetail), statementId);

			// Don't send (mark object invalid) if the file name has no extension
			if (!Path.HasExtension(statementMetaData.FileName))
			{
				// Path.HasExtension is false for 'statement', 'statement.', null or empty, and
				// true for 'statement.pdf'. The context is still added, rejected, so the row is
				// reported rather than dropped.
				previews.SetLocalRejected($"{previews.MessageName}: Rejected due to missing file name extension.");
			}

			srd.PayloadContexts.Add(previews);
		}

		public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
														   IcDeleteProcessorDto icDeleteProcessorDto,
														   InteliChartSendResultDetails srd,
														   T viewObject)
		{
			// A row of another type is skipped here too, matching MapAndAddPayload.
			if (!(viewObject is StatementMetaDataOutOfDateDto dto))
			{
				return;
			}

			var statementId = dto.StatementBatchDetailUid;

			var payloadContext = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = dto.AttachmentUid,
				DiagnosticMessage = "Exception creating save DTO",
				Payload = null
			};

			payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", dto.PersonUid);
			payloadContext.AddTransactedIdentifier(payloadContext.MessageName, nameof(StatementBatchDetail), statementId);
			payloadContext.SetLocalRejected("Exception creating save DTO");

			srd.PayloadContexts.Add(payloadContext);
		}

		/// <summary>
		/// Gathers the statement, patient, responsible party, account, attachment, status and file
		/// fields for the log, each in parentheses after its label.
		/// </summary>
		private string CreateDiagnosticMessage(StatementMetaDataOutOfDateDto statementMetaData)
		{
			return $"VendorStatementId({statementMetaData.StatementBatchDetailUid})" +
					$" VendorPersonId({statementMetaData.PersonUid}, {statementMetaData.PatientName})" +
					$" AccountResponsibleParty({statementMetaData.AccountResponsiblePartyUid}, {statementMetaData.AccountResponsiblePartyName})" +
					$" AccountNumber({statementMetaData.AccountNumber})" +
					$" AttachmentUid({statementMetaData.AttachmentUid})" +
					$" StatementDate({statementMetaData.StatementDate})" +
					$" StatementStatus({statementMetaData.StatementStatus})" +
					$" CompletionStatus({statementMetaData.CompletionStatus})" +
					$" MinimumPaymentDue({statementMetaData.MinimumPaymentDue})" +
					$" OnDemand({statementMetaData.OnDemand})" +
					$" FileName({statementMetaData.FileName})";
		}
	}
}

/*
 * Turns out-of-date attachment-type rows into save-document-type payload contexts collected on a
 * send result. CreatePayloads fetches the pending rows and the result object together, passes the
 * rows to the inherited MapAndAddPayloads, and returns that same result object. Each row becomes
 * one PayloadContext keyed by its AttachmentTypeUid. That context holds either a mapped DTO or,
 * through CreateAndAddPayloadFailure, a locally rejected entry with no payload. Both paths record
 * the same "ListAttachmentType" transacted identifier, so a row can be traced whichever way it
 * went.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class SaveDocumentType : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
	{
		public SaveDocumentType(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService,
			IInteliChartLogger logger, IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider,
			payloadBaseService, logger, inteliChartIcMessageLogger)
		{
		}

		public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
			IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
		{
			// Objects of any other type are skipped silently, and nothing is added to srd for
			// them.
			if (viewObject is not ListAttachmentType_OutOfDate_DTO outOfDate) return;

			var pc = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = outOfDate.AttachmentTypeUid,
				DiagnosticMessage = "Exception creating save DTO",
				Payload = null
			};

			pc.AddTransactedIdentifier(pc.MessageName, "ListAttachmentType", outOfDate.AttachmentTypeUid);
			// Payload stays null, and the rejection text matches the diagnostic message so the two
			// read the same in logs.
			pc.SetLocalRejected("Exception creating save DTO");
			srd.PayloadContexts.Add(pc);
		}

		public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto,
			InteliChartSendResultDetails srd, T viewObject)
		{
			if (viewObject is not ListAttachmentType_OutOfDate_DTO outOfDate) return;

			var saveDocumentTypeDto = new SaveDocumentTypeDto()
			{
				VendorDocumentTypeId = outOfDate.AttachmentTypeUid.ToString(),
				Name = outOfDate.Name,
				IsDeleted = outOfDate.IsDeleted,
				VendorModifyDate = DateHelper.StandardFormat(outOfDate.LastModifiedDate)
			};

			var pc = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = outOfDate.AttachmentTypeUid,
				DiagnosticMessage = CreateDiagnosticMessage(outOfDate),
				Payload = saveDocumentTypeDto
			};

			pc.AddTransactedIdentifier(pc.MessageName, "ListAttachmentType", outOfDate.AttachmentTypeUid);
			srd.PayloadContexts.Add(pc);
		}

		public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
		{
			var (outOfDateList, srd) = GetOutOfDateList<ListAttachmentType_OutOfDate_DTO>(icProcessorDto);
			// With no pending rows, srd is returned as GetOutOfDateList produced it and no mapping
			// runs.
			if (outOfDateList == null || outOfDateList.Count == 0) return srd;

			// A save has no delete DTO, so null is passed for it.
			MapAndAddPayloads(icProcessorDto, null, srd, outOfDateList);
			return srd;
		}

		/// <summary>
		/// ExternalID appears only in this text and is not sent in the DTO.
		/// </summary>
		private static string CreateDiagnosticMessage(ListAttachmentType_OutOfDate_DTO outOfDate)
			=> string.Format("Name({0}), AttachmentTypeUid({1}), ExternalID({2}) IsDeleted({3}) LastModifiedDate({4})",
				outOfDate.Name, outOfDate.AttachmentTypeUid, outOfDate.ExternalID, outOfDate.IsDeleted, DateHelper.StandardFormat(outOfDate.LastModifiedDate));
	}
}

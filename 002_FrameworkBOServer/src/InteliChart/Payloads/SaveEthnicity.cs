/*
 * Turns out-of-date ethnicity rows into save-ethnicity payload contexts on a send result.
 * CreatePayloads gets the rows and the result object, hands the rows to the inherited
 * MapAndAddPayloads, and returns the result. Each row yields one PayloadContext keyed by
 * EthnicityUid. It carries either a DTO with id and name, or a rejected context with a null
 * payload from CreateAndAddPayloadFailure. Both paths tag the context with the same
 * "ListEthnicity" transacted identifier.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class SaveEthnicity : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
	{
		public SaveEthnicity(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService,
			IInteliChartLogger logger, IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider,
			payloadBaseService, logger, inteliChartIcMessageLogger)
		{
		}

		public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
			IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
		{
			// A viewObject of another type returns early and leaves srd unchanged.
			if (viewObject is not ListEthnicity_OutOfDate_DTO outOfDate) return;

			var pc = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = outOfDate.EthnicityUid,
				DiagnosticMessage = "Exception creating save DTO",
				Payload = null
			};

			pc.AddTransactedIdentifier(pc.MessageName, "ListEthnicity", outOfDate.EthnicityUid);
			// This marks the context as rejected locally, so it carries no payload to send.
			pc.SetLocalRejected("Exception creating save DTO");
			srd.PayloadContexts.Add(pc);
		}

		public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto,
			InteliChartSendResultDetails srd, T viewObject)
		{
			if (viewObject is not ListEthnicity_OutOfDate_DTO outOfDate) return;

			var saveEthnicityDto = new SaveEthnicityDto()
			{
				VendorEthnicityId = outOfDate.EthnicityUid.ToString(),
				Name = outOfDate.Name
			};

			var pc = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = outOfDate.EthnicityUid,
				DiagnosticMessage = CreateDiagnosticMessage(outOfDate),
				Payload = saveEthnicityDto
			};

			// The table name and Uid here must match the failure path, so that either outcome is
			// traced under the same identifier.
			pc.AddTransactedIdentifier(pc.MessageName, "ListEthnicity", outOfDate.EthnicityUid);
			srd.PayloadContexts.Add(pc);
		}

		public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
		{
			var (outOfDateList, srd) = GetOutOfDateList<ListEthnicity_OutOfDate_DTO>(icProcessorDto);
			// A null or empty list ends the call with the untouched result.
			if (outOfDateList == null || outOfDateList.Count == 0) return srd;

			MapAndAddPayloads(icProcessorDto, null, srd, outOfDateList);
			return srd;
		}

		/// <summary>
		/// Builds log text from fields the DTO does not carry, so ANSICode and ExternalID are still
		/// visible when diagnosing.
		/// </summary>
		private static string CreateDiagnosticMessage(ListEthnicity_OutOfDate_DTO outOfDate)
			=> string.Format("Name({0}), EthnicityUid({1}), ANSICode({2}) ExternalID({3}))",
				outOfDate.Name, outOfDate.EthnicityUid, outOfDate.ANSICode, outOfDate.ExternalID);
	}
}

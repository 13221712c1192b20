/*
 * Turns out-of-date race rows into save-race payload contexts on a send result. CreatePayloads
 * fetches the rows and the result object, passes the rows to the inherited MapAndAddPayloads, and
 * returns the result. Each row gives one PayloadContext keyed by RaceUid. It holds either a DTO
 * with id and name, or a rejected context with a null payload from CreateAndAddPayloadFailure.
 * Both paths record the same "ListRace" transacted identifier.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class SaveRace : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
	{
		public SaveRace(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService,
			IInteliChartLogger logger, IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider,
			payloadBaseService, logger, inteliChartIcMessageLogger)
		{
		}

		public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
			IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
		{
			// Other types return early, so srd gains nothing for them.
			if (viewObject is not ListRace_OutOfDate_DTO outOfDate) return;

			var pc = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = outOfDate.RaceUid,
				DiagnosticMessage = "Exception creating save DTO",
				Payload = null
			};

			pc.AddTransactedIdentifier(pc.MessageName, "ListRace", outOfDate.RaceUid);
			// The rejection text repeats the diagnostic message, and no payload is attached.
			pc.SetLocalRejected("Exception creating save DTO");
			srd.PayloadContexts.Add(pc);
		}

		public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto,
			InteliChartSendResultDetails srd, T viewObject)
		{
			if (viewObject is not ListRace_OutOfDate_DTO outOfDate) return;

			var saveRaceDto = new SaveRaceDto()
			{
				VendorRaceId = outOfDate.RaceUid.ToString(),
				Name = outOfDate.Name,
			};

			var pc = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = outOfDate.RaceUid,
				DiagnosticMessage = CreateDiagnosticMessage(outOfDate),
				Payload = saveRaceDto
			};

			pc.AddTransactedIdentifier(pc.MessageName, "ListRace", outOfDate.RaceUid);
			srd.PayloadContexts.Add(pc);
		}

		public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
		{
			var (outOfDateList, srd) = GetOutOfDateList<ListRace_OutOfDate_DTO>(icProcessorDto);
			// A null or empty list returns the result unchanged.
			if (outOfDateList == null || outOfDateList.Count == 0) return srd;

			MapAndAddPayloads(icProcessorDto, null, srd, outOfDateList);
			return srd;
		}

		/// <summary>
		/// ANSICode and ExternalID are logged here but are not part of the sent DTO.
		/// </summary>
		private static string CreateDiagnosticMessage(ListRace_OutOfDate_DTO race)
			=> string.Format("Name({0}), RaceUid({1}), ANSICode({2}) ExternalID({3}))",
				race.Name, race.RaceUid,race.ANSICode, race.ExternalID);
	}
}

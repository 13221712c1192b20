/*
 * Turns out-of-date communication-preference rows into save-global-opt-out payload contexts on a
 * send result. CreatePayloads fetches the rows and the result object, runs the inherited
 * MapAndAddPayloads over the rows, and returns that result. Each context is keyed by
 * CommunicationPreferenceUid, while the payload itself names the person through PersonUid. A row
 * produces either a mapped DTO or, through CreateAndAddPayloadFailure, a rejected context with no
 * payload. Both carry the same "CommunicationPreference" transacted identifier.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class SavePatientCommunicationGlobalOptOut : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
	{
		public SavePatientCommunicationGlobalOptOut(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService,
			IInteliChartLogger logger, IInteliChartIcMessageLogger inteliChartIcMessageLogger) : base(dbContextProvider,
			payloadBaseService, logger, inteliChartIcMessageLogger)
		{
		}

		public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
			IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
		{
			// Any other viewObject type is ignored without adding a context.
			if (viewObject is not ListCommunicationPreference_OutOfDate_DTO outOfDate) return;

			var pc = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = outOfDate.CommunicationPreferenceUid,
				DiagnosticMessage = "Exception creating save DTO",
				Payload = null
			};

			// Unlike the other payload classes, the identifier table name has no "List" prefix. It
			// is keyed by the preference Uid, not the person.
			pc.AddTransactedIdentifier(pc.MessageName, "CommunicationPreference", outOfDate.CommunicationPreferenceUid);
			// The rejection leaves Payload null, so this context records the failure only.
			pc.SetLocalRejected("Exception creating save DTO");
			srd.PayloadContexts.Add(pc);
		}

		public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto,
			InteliChartSendResultDetails srd, T viewObject)
		{
			if (viewObject is not ListCommunicationPreference_OutOfDate_DTO outOfDate) return;

			var savePatientCommunicationGlobalOptOutDto = new SavePatientCommunicationGlobalOptOutDto()
			{
				CommunicationOptOut = outOfDate.OptOut,
				VendorPersonId = outOfDate.PersonUid.ToString(),
				VendorModifyDate = DateHelper.StandardFormat(outOfDate.LastModifiedDate)
			};

			var pc = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = outOfDate.CommunicationPreferenceUid,
				DiagnosticMessage = CreateDiagnosticMessage(outOfDate),
				Payload = savePatientCommunicationGlobalOptOutDto
			};

			pc.AddTransactedIdentifier(pc.MessageName, "CommunicationPreference", outOfDate.CommunicationPreferenceUid);
			srd.PayloadContexts.Add(pc);
		}

		public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
		{
			var (outOfDateList, srd) = GetOutOfDateList<ListCommunicationPreference_OutOfDate_DTO>(icProcessorDto);
			// When there are no pending rows, the result returns without any mapping.
			if (outOfDateList == null || outOfDateList.Count == 0) return srd;

			MapAndAddPayloads(icProcessorDto, null, srd, outOfDateList);
			return srd;
		}

		/// <summary>
		/// PatientName is written under the label Name. It is logged only and never placed in the
		/// DTO.
		/// </summary>
		private static string CreateDiagnosticMessage(ListCommunicationPreference_OutOfDate_DTO outOfDate)
			=> string.Format("Name({0}), OptOut({1}) CommunicationPreferenceUid({2}) PersonUid({3}),  LastModifiedDate({4})",
				outOfDate.PatientName, outOfDate.OptOut, outOfDate.CommunicationPreferenceUid, outOfDate.PersonUid,
				DateHelper.StandardFormat(outOfDate.LastModifiedDate));
	}
}

/*
 * Builds save payloads for out-of-date contact preference rows and appends one context per row to
 * the shared result details srd. CreatePayloads loads the rows through GetOutOfDateList and, when
 * any exist, passes them to the inherited MapAndAddPayloads. MapAndAddPayload fills a DTO for a
 * row, and CreateAndAddPayloadFailure records a rejected context with no payload. Both paths key
 * the context by PersonUid and tag it as a Patient transacted identifier, so a sent row and a
 * failed row report the same object.
 */
using System;

using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;


using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class SaveContactPreference : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
	{
		/// <summary>
		/// Supplies the practice id stamped on each mapped DTO; it is asked once per row, not
		/// cached here.
		/// </summary>
		private readonly IVendorPracticeIdService _vendorPracticeIdService;

		public SaveContactPreference(IAppServerDbContext dbContextProvider,
									 IPayloadBaseService payloadBaseService,
									 IInteliChartLogger logger,
									 IVendorPracticeIdService vendorPracticeIdService,
									 IInteliChartIcMessageLogger inteliChartIcMessageLogger)
			: base(dbContextProvider,
				   payloadBaseService,
				   logger,
				   inteliChartIcMessageLogger)
		{
			_vendorPracticeIdService = vendorPracticeIdService;
		}

		/// <summary>
		/// Records a row that could not be turned into a DTO: the context has no payload and is
		/// rejected locally with the same text as its diagnostic. It keeps the same PersonUid key
		/// and Patient identifier as a mapped row, so the failure traces back to the patient.
		/// </summary>
		public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
														   IcDeleteProcessorDto icDeleteProcessorDto,
														   InteliChartSendResultDetails srd,
														   T viewObject)
		{
			var contactPreference = viewObject as ContactPreference_OutOfDate_Dto;

			var payloadContext = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = contactPreference.PersonUid,
				DiagnosticMessage = "Exception creating save DTO",
				Payload = null
			};

			payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", contactPreference.PersonUid);
			payloadContext.SetLocalRejected("Exception creating save DTO");

			srd.PayloadContexts.Add(payloadContext);
		}

		public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto,
												 IcDeleteProcessorDto icDeleteProcessorDto,
												 InteliChartSendResultDetails srd,
												 T viewObject)
		{
			var contactPreference = viewObject as ContactPreference_OutOfDate_Dto;

			// ContactPreferenceType is read through .Value, which throws InvalidOperationException
			// when it has no value, so a row without a type produces no DTO. VendorModifyDate is
			// built by DateHelper from both the person and the patient modification dates.
			var saveContactPreferenceDto = new SaveContactPreferenceDto
			{
				VendorContactPreferenceId = contactPreference.VendorContactPreferenceID,
				ContactPreference = contactPreference.ContactPreference,
				ContactPreferenceType = contactPreference.ContactPreferenceType.Value,
				VendorPersonId = contactPreference.PersonUid.ToString(),
				VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
				VendorModifyDate = DateHelper.MostRecentToStandardFormat(contactPreference.PersonLastModifiedDate, contactPreference.PatientLastModifiedDate)
			};

			var payloadContext = new PayloadContext(icProcessorDto)
			{
				MessageObjectId = contactPreference.PersonUid,
				DiagnosticMessage = CreateDiagnosticMessage(contactPreference),
				Payload = saveContactPreferenceDto
			};
			
			payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", contactPreference.PersonUid);

			srd.PayloadContexts.Add(payloadContext);
		}

		public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
		{
			// The result details come back together with the rows, so srd is returned even when
			// there is nothing to map.
			var (contactPreferencesList, srd) = GetOutOfDateList<ContactPreference_OutOfDate_Dto>(icProcessorDto);

			if (contactPreferencesList is null || contactPreferencesList.Count == 0)
			{
				return srd;
			}

			// The delete DTO is passed as null because this payload only saves, and neither
			// override here reads it.
			MapAndAddPayloads(icProcessorDto,
							  icDeleteProcessorDto: null,
							  srd,
							  contactPreferencesList);

			return srd;
		}

		/// <summary>
		/// Joins the patient text from PatientDM with the preference value, giving
		/// '&lt;patient&gt;, Primary Contact Preference: &lt;value&gt;'.
		/// </summary>
		private static string CreateDiagnosticMessage(ContactPreference_OutOfDate_Dto contactPreference)
		{
			return $"{contactPreference.PatientDM()}, Primary Contact Preference: {contactPreference.ContactPreference}";
		}
	}
}

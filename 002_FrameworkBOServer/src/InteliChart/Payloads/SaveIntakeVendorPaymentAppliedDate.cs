using System;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Extensions;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	/// <summary>
	/// Processor to update the applied date for intake vendor payment in InteliChart.
	/// </summary>
	/// <seealso cref="IcRequestProcessorBase" />
	/// <seealso cref="IInteliChartRequestProcessor" />
	public class SaveIntakeVendorPaymentAppliedDate : IcRequestProcessorBase
	{
		/// <summary>Initializes a new instance of the <see cref="SaveIntakeVendorPaymentAppliedDate" /> class.</summary>
		/// <param name="inteliChartWebClient">The inteli chart web client.</param>
		/// <param name="logger">The logger.</param>
		/// <param name="reviewDateService">The review date service.</param>
		public SaveIntakeVendorPaymentAppliedDate(IInteliChartWebClient inteliChartWebClient, IInteliChartLogger logger, IIcReviewDateService reviewDateService) 
			: base(inteliChartWebClient, logger, reviewDateService)
		{ }

		/// <inheritdoc />
		public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
		{
			// A missing processor or empty parameters yields no payload at all.
			if (icProcessorDto == null || string.IsNullOrEmpty(parameters))
			{
				return null;
			}
			var dto = JsonConvert.DeserializeObject<SaveIntakeVendorPaymentAppliedDateDetails>(parameters);

			// An absent visit and Guid.Empty are treated alike, so the vendor gets a null
			// encounter id instead of an all-zero Guid and the payment is left unlinked to any
			// visit.
			var input = new SaveIntakeVendorPaymentAppliedDto
			{
				IntakeVendorPaymentId = dto.IntakeVendorPaymentId,
				VendorEncounterId = dto.VisitUid == null ||  dto.VisitUid == Guid.Empty? null : dto.VisitUid.ToString(),
				AppliedDate = dto.AppliedDate
			};

			// The message is keyed by the deposit, not by the intake vendor payment id sent in the
			// payload.
			return new PayloadContext(icProcessorDto)
			{
				MessageObjectId = dto.DepositUid,
				DiagnosticMessage = CreateDiagnosticMessage(dto,dto.VisitUid),
				Payload = input
			};
		}

		private string CreateDiagnosticMessage(SaveIntakeVendorPaymentAppliedDateDetails details,Guid? visitId)
		{
			return $"DepositUid {details.DepositUid} AccountResponsibleParty {details.AccountResponsiblePartyUid} VisitUid {visitId.ToStringIfNotNullOrEmpty()} AppliedDate {details.AppliedDate}";
		}
	}
}

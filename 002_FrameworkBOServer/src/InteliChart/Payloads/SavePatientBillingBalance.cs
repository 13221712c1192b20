/*
 * Builds save payloads for each out-of-date patient account balance and appends one context per
 * row to the shared result details srd. CreatePayloads loads the rows through GetOutOfDateList and
 * passes any it finds to the inherited MapAndAddPayloads. MapAndAddPayload fills the balance DTO,
 * and CreateAndAddPayloadFailure records a rejected context with no payload. The class derives
 * from BillPayPayloadsBase, which receives the product parameter cache and supplies the two
 * merchant code lookups. Both paths tag the context with the patient and the account responsible
 * party, in that order.
 */
using System;

using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;


using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

using Neo.Core;

using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SavePatientBillingBalance : BillPayPayloadsBase, IInteliChartPayloads
    {
        /// <summary>
        /// Supplies the practice id for each mapped DTO; it is requested per row.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        /// <summary>
        /// The parameter order differs from the base call. The cache goes only to the base class,
        /// and this class keeps just the practice id service.
        /// </summary>
        public SavePatientBillingBalance(IVendorPracticeIdService vendorPracticeIdService,
                                         IPayloadBaseService payloadBaseService,
                                         IInteliChartLogger logger,
                                         IAppServerDbContext dbContextProvider, 
                                         Server.Interfaces.Caching.IProductParameterCache cache,
                                         IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider,
                   payloadBaseService,
                   logger,
                   cache,
            inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// Records a row that could not be mapped. It uses the same PersonUid key and the same two
        /// transacted identifiers as a mapped row, with no payload and a local rejection, so the
        /// failure stays traceable to both patient and account.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
                                                           IcDeleteProcessorDto icDeleteProcessorDto,
                                                           InteliChartSendResultDetails srd,
                                                           T viewObject)
        {
            var balance = viewObject as PatientBillingBalanceOutOfDateDto;

            var previews = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = balance.PersonUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };

            previews.AddTransactedIdentifier(previews.MessageName, "Patient", balance.PersonUid);
            previews.AddTransactedIdentifier(previews.MessageName, "AccountResponsibleParty", balance.AccountResponsiblePartyUid);
            previews.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(previews);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto,
                                                 IcDeleteProcessorDto icDeleteProcessorDto,
                                                 InteliChartSendResultDetails srd,
                                                 T viewObject)
        {
            var balance = viewObject as PatientBillingBalanceOutOfDateDto;

            // AccountDescription becomes an empty string when the row has none, while other
            // strings such as FacilityBillingName pass through unchanged. MerchantCode1 and
            // MerchantCode3 come from the base-class lookups on each row, and CurrentBalanceDate
            // is formatted by DateHelper.StandardDateFormat.
            var SavePatientBillingBalanceDto = new SavePatientBillingBalanceDto
            {
                VendorPersonId = balance.PersonUid.ToString(),
                AccountNumber = balance.AccountNumber,
                CurrentBalance = balance.CurrentBalance,
                CurrentBalanceDate = DateHelper.StandardDateFormat(balance.CurrentBalanceDate),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                MerchantCode1 = GetEasyPayAuthenticateAccountCode(),
                MerchantCode3 = GetEasyPayWebWidgetMerchId(),
                FacilityBillingName = balance.FacilityBillingName,
                AccountDescription = balance.AccountDescription ?? "",
                AccountType = balance.AccountType
			};

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = balance.PersonUid,
                DiagnosticMessage = CreateDiagnosticMessage(balance),
                Payload = SavePatientBillingBalanceDto
            };

            // Two identifiers are added so the result can be matched back to the patient and to
            // the responsible party behind the account.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", balance.PersonUid);
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "AccountResponsibleParty", balance.AccountResponsiblePartyUid);

            srd.PayloadContexts.Add(payloadContext);
        }

		public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // The result details come back with the rows, so an empty or null list still returns
            // srd, just without new contexts from this class.
            var (balanceList, srd) = GetOutOfDateList<PatientBillingBalanceOutOfDateDto>(icProcessorDto);

            if (balanceList is null || balanceList.Count == 0)
            {
                return srd;
            }

            MapAndAddPayloads(icProcessorDto,
                              icDeleteProcessorDto: null,
                              srd,
                              balanceList);

            return srd;
        }

        /// <summary>
        /// nameof yields the property names, so the text reads 'PatientName(&lt;name&gt;
        /// AccountNumber &lt;number&gt; AccountID(&lt;uid&gt;))'. The parenthesis opened after
        /// PatientName closes only at the very end.
        /// </summary>
        private string CreateDiagnosticMessage(PatientBillingBalanceOutOfDateDto balance)
        {
            return $"{nameof(balance.PatientName)}({balance.PatientName}" +
                $" {nameof(balance.AccountNumber)} {balance.AccountNumber}" +
                $" AccountID({balance.AccountUid}))";
        }
    }
}

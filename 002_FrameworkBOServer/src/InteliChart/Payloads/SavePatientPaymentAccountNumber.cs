/*
 * Builds save payloads that link each out-of-date patient to a payment account number and appends
 * one context per row to the shared result details srd. CreatePayloads loads the rows through
 * GetOutOfDateList and passes any to the inherited MapAndAddPayloads. MapAndAddPayload builds a
 * three-field DTO, and CreateAndAddPayloadFailure records a rejected context with no payload. Each
 * context is keyed by PatientUid and carries the responsible party and the patient as transacted
 * identifiers, added in that order on both paths.
 */
using System;

using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;


using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.Payloads
{
	public class SavePatientPaymentAccountNumber : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads
    {
        /// <summary>
        /// Supplies the practice id placed in each DTO; it is requested per row.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SavePatientPaymentAccountNumber(IVendorPracticeIdService vendorPracticeIdService,
                                               IAppServerDbContext dbContextProvider,
                                               IPayloadBaseService payloadBaseService,
                                               IInteliChartLogger logger,
                                               IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider,
                   payloadBaseService,
                   logger,
                   inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        /// <summary>
        /// Records a row that could not be mapped. It uses the same PatientUid key and identifiers
        /// as a mapped row, with no payload and a local rejection whose text matches the
        /// diagnostic.
        /// </summary>
        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto,
                                                           IcDeleteProcessorDto icDeleteProcessorDto,
                                                           InteliChartSendResultDetails srd,
                                                           T viewObject)
        {
            var account = viewObject as PatientAccountNumberOutOfDateDto;
            
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = account.PatientUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };

            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "AccountResponsibleParty", account.AccountResponsiblePartyUid);
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", account.PatientUid);
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto,
                                                 IcDeleteProcessorDto icDeleteProcessorDto,
                                                 InteliChartSendResultDetails srd,
                                                 T viewObject)
        {
            var account = viewObject as PatientAccountNumberOutOfDateDto;

            // VendorPersonId is the patient uid as a string, the same value used as
            // MessageObjectId, so the vendor person and the message object refer to one patient.
            var savePatientPaymentAccountNumberDto = new SavePatientPaymentAccountNumberDto
            {
                VendorPersonId = account.PatientUid.ToString(),
                AccountNumber = account.AccountNumber,
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId()
            };

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = account.PatientUid,
                DiagnosticMessage = CreateDiagnosticMessage(account),
                Payload = savePatientPaymentAccountNumberDto
            };

            // The responsible party is tagged first and the patient second, matching the failure
            // path.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "AccountResponsibleParty", account.AccountResponsiblePartyUid);
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, "Patient", account.PatientUid);

            srd.PayloadContexts.Add(payloadContext);
        }

		public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // An empty or null list returns srd as it came from GetOutOfDateList, with no contexts
            // added here.
            var (accountList, srd) = GetOutOfDateList<PatientAccountNumberOutOfDateDto>(icProcessorDto);

            if (accountList is null || accountList.Count == 0)
            {
                return srd;
            }

            MapAndAddPayloads(icProcessorDto,
                              icDeleteProcessorDto: null,
                              srd,
                              accountList);

            return srd;
        }

        /// <summary>
        /// Produces 'PatientID(&lt;uid&gt; Account Number(&lt;number&gt;)' from the patient uid and
        /// account number.
        /// </summary>
        private string CreateDiagnosticMessage(PatientAccountNumberOutOfDateDto account)
        {
            return $"PatientID({account.PatientUid} Account Number({account.AccountNumber})";
        }
    }
}

/*
 * Produces save payloads for out-of-date person insurance plan rows. CreatePayloads fetches the
 * rows with the send-result details, returns early when the list is null or empty, and passes the
 * rest to the inherited MapAndAddPayloads. MapAndAddPayload skips anything that is not a
 * PersonInsurancePlan_OutOfDate_DTO, builds a SaveInsurancePolicyDto and appends a PayloadContext.
 * CreateAndAddPayloadFailure appends a rejected context with no payload. Both paths use the plan
 * uid as the object id and the person-plan uid as the transacted identifier.
 */
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;
using System;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveInsurancePolicy : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// Practice id source for each policy payload.
        /// </summary>
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveInsurancePolicy(
            IAppServerDbContext dbContextProvider, 
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IVendorPracticeIdService vendorPracticeIdService,
            IInteliChartIcMessageLogger dravaToIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, dravaToIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var item = viewObject as PersonInsurancePlan_OutOfDate_DTO;

            // The object id is InsurancePlanUid, the same value the mapping path sends as
            // VendorPayerId, while the transacted identifier below is the person's own plan
            // record.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = item.InsurancePlanUid,
                DiagnosticMessage = "Exception creating save DTO",
                Payload = null
            };
            payloadContext.AddTransactedIdentifier(
                payloadContext.MessageName,
                "PersonInsurancePlan",
                item.PersonInsurancePlanUid);
            // Marked rejected locally with the same generic text used as its diagnostic message.
            payloadContext.SetLocalRejected("Exception creating save DTO");

            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(
            IcProcessorDto icProcessorDto, 
            IcDeleteProcessorDto icDeleteProcessorDto, 
            InteliChartSendResultDetails srd,
            T viewObject)
        {
            var item = viewObject as PersonInsurancePlan_OutOfDate_DTO;
            // A row of another type is dropped silently, and no context, mapped or rejected, is
            // added for it.
            if (item == null)
                return;

            // Three Guids become the ids: PersonUid is the person, InsurancePlanUid the payer, and
            // PersonInsurancePlanUid the policy. Eligibility dates are cast to NeoDate before
            // formatting, while the modify date is formatted directly from LastModifiedDate.
            var insurancePolicy = new SaveInsurancePolicyDto
            {
                VendorPersonId = item.PersonUid.ToString(),
                VendorPayerId = item.InsurancePlanUid.ToString(),
                VendorInsurancePolicyId = item.PersonInsurancePlanUid.ToString(),
                GroupName = item.InsurancePlanName,
                PolicyNumber = item.PlanMemberID,
                GroupNumber = item.PlanGroupID,
                CoPayAmount = item.CopayPrimary,
                NameOnCard = item.NameOnCard,
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                EffectiveDate = DateHelper.StandardFormat((NeoDate)item?.EligibilityEffectiveDate),
                ExpirationDate = DateHelper.StandardFormat((NeoDate)item?.EligibilityExpirationDate),
                IsActive = item.IsActive,
                IsAvailable = item.IsAvailable,
                IsPrimary = item.IsPrimary,
                VendorModifyDate = DateHelper.StandardFormat(item.LastModifiedDate)
            };
            // The keys mirror the failure path, so a row is identified the same way whether it
            // maps or is rejected.
            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = item.InsurancePlanUid,
                DiagnosticMessage = CreateDiagnosticMessage(item),
                Payload = insurancePolicy
            };
            payloadContext.AddTransactedIdentifier(
                payloadContext.MessageName,
                "PersonInsurancePlan",
                item.PersonInsurancePlanUid);

            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // A null or empty list returns srd with no contexts added by this class.
            var (insurancePlans, srd) = GetOutOfDateList<PersonInsurancePlan_OutOfDate_DTO>(icProcessorDto);
            if (insurancePlans == null || insurancePlans.Count == 0)
                return srd;

            // Saves pass no delete processor, hence null.
            MapAndAddPayloads(icProcessorDto, null, srd, insurancePlans);

            return srd;
        }

        /// <summary>
        /// The diagnostic text combines the patient text, the name on card and both uids, so a log
        /// entry can be matched to the policy and payer ids that were sent.
        /// </summary>
        private static string CreateDiagnosticMessage(PersonInsurancePlan_OutOfDate_DTO personInsurancePlan)
        {
            return
                $"{personInsurancePlan.PatientDM()}, " +
                $"Insurer: {personInsurancePlan.NameOnCard} PersonInsurancePlanUid({personInsurancePlan.PersonInsurancePlanUid}), " +
                $"VendorPayerId: ({personInsurancePlan.InsurancePlanUid})";
        }
    }
}

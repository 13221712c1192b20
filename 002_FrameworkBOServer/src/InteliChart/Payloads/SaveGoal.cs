/*
 * Turns goals reported as out of date into outbound save-goal payloads, one context per goal,
 * keyed by VendorGoalId. CreatePayloads fetches the out-of-date rows and passes them to the base
 * MapAndAddPayloads. MapAndAddPayload copies each row into a SaveGoalDto and marks the context
 * locally rejected when the description or goal date is missing. The context is still added to the
 * send-result details either way. CreateAndAddPayloadFailure adds a rejected context with no
 * payload when mapping failed.
 */
using System;
using System.Collections.Generic;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SaveGoal : PayloadsBaseWithLoopErrorHandling, IInteliChartPayloads, cyviRix.FrameworkBO.Util.ServiceUtils.IServiceInstanceWithInstanceId
    {
        private readonly IVendorPracticeIdService _vendorPracticeIdService;

        public SaveGoal(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IVendorPracticeIdService vendorPracticeIdService, IInteliChartIcMessageLogger inteliChartIcMessageLogger)
            : base(dbContextProvider, payloadBaseService, logger, inteliChartIcMessageLogger)
        {
            _vendorPracticeIdService = vendorPracticeIdService;
        }

        public override void CreateAndAddPayloadFailure<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            // viewObject must be a Goal_OutOfDate_DTO; another type leaves goalDto null and the
            // reads below throw.
            var goalDto = (viewObject as Goal_OutOfDate_DTO);

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = goalDto.VendorGoalId, 
                DiagnosticMessage = "Exception creating save DTO", 
                Payload = null
            };
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, nameof(PatientCP_GoalHistory), goalDto.VendorGoalId);

            payloadContext.SetLocalRejected("Exception creating save DTO");
            srd.PayloadContexts.Add(payloadContext);
        }

        public override void MapAndAddPayload<T>(IcProcessorDto icProcessorDto, IcDeleteProcessorDto icDeleteProcessorDto, InteliChartSendResultDetails srd, T viewObject)
        {
            var goalOutOfDateView = (viewObject as Goal_OutOfDate_DTO);

            // Optional provider and encounter ids become null when absent; dates go through
            // StandardFormat.
            var goalSaveDto = new SaveGoalDto
            {
                VendorGoalId = goalOutOfDateView.VendorGoalId.ToString(),
                VendorPersonId = goalOutOfDateView.VendorPersonId.ToString(),
                VendorPracticeId = _vendorPracticeIdService.VendorPracticeId(),
                VendorProviderId = goalOutOfDateView.VendorProviderId?.ToString(),
                VendorEncounterId = goalOutOfDateView.VendorEncounterId?.ToString(),
                Description = goalOutOfDateView.Description,
                GoalDate = goalOutOfDateView.GoalDate.StandardFormat(),
                VendorModifyDate = goalOutOfDateView.GoalLastModifiedDateTime.StandardFormat()
            };

            // Same object as goalSaveDto, so the checks below read the mapped values.
            var pcObservationDto = goalSaveDto;

            var payloadContext = new PayloadContext(icProcessorDto)
            {
                MessageObjectId = goalOutOfDateView.VendorGoalId,
                DiagnosticMessage = CreateDiagnosticMessage(goalOutOfDateView), 
                Payload = pcObservationDto
            };

            // The two checks are independent, so a goal lacking both description and date has
            // SetLocalRejected called twice.
            if (pcObservationDto.Description == null)
            {
                payloadContext.SetLocalRejected(payloadContext.MessageName + ": Rejected due to blank description.");
            }
            if (pcObservationDto.GoalDate == null)
            {
                payloadContext.SetLocalRejected(payloadContext.MessageName + ": Rejected due to missing DateToAchieve.");
            }

            // The identifier is recorded and the context added to srd even when rejected, so
            // rejected goals are still reported.
            payloadContext.AddTransactedIdentifier(payloadContext.MessageName, nameof(PatientCP_GoalHistory), goalOutOfDateView.VendorGoalId);
            srd.PayloadContexts.Add(payloadContext);
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            (List<Goal_OutOfDate_DTO> outOfDateList, InteliChartSendResultDetails srd) = GetOutOfDateList<Goal_OutOfDate_DTO>(icProcessorDto);
            // With nothing out of date, the details from GetOutOfDateList are returned as they
            // are.
            if (outOfDateList == null || outOfDateList.Count == 0) { return srd; }

            // If any out-of-date items were found, call MapAndAddPayloads to create their payloads.
            MapAndAddPayloads(icProcessorDto, null, srd, outOfDateList);
            return srd;
        }

        private static string CreateDiagnosticMessage(Goal_OutOfDate_DTO goal)
        {
            // Uses GoalDate's default string form, not the StandardFormat value sent in the
            // payload.
            return $"{goal.PatientDM()}), " +
                   $"Goal({goal.Description}, Date To Archive: {goal.GoalDate})";
        }
    }
}

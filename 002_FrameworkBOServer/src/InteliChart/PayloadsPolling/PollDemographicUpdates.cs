/*
 * Turns a polled response of demographic updates into per-person messages, and records a rejection
 * for each update that cannot be applied. ProcessSuccessPollResult deserializes the raw return,
 * passes a vendor-reported failure to the base class, and otherwise sends each update through
 * ProcessDemographicsUpdate. Each update gets its own object context. The message creator
 * validates the update and the outcome is noted on the payload context. Then either a message is
 * created and saved, or RejectUpdate logs the reason, records it through the acknowledgment
 * service and saves.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using System;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Polling;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollDemographicUpdates : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IDemographicUpdateMessageCreator _demographicUpdateMessageCreator;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IInteliChartDemographicsPollAcknowledgmentService _inteliChartDemographicsPollAcknowledgmentService;

        public PollDemographicUpdates(IDemographicUpdateMessageCreator demographicUpdateMessageCreator,
            IAppServerDbContext dbContextProvider, IInteliChartDemographicsPollAcknowledgmentService inteliChartDemographicsPollAcknowledgmentService,
            IInteliChartLogger logger
        ) : base(dbContextProvider, logger)
        {
            _demographicUpdateMessageCreator = demographicUpdateMessageCreator;
            _inteliChartDemographicsPollAcknowledgmentService = inteliChartDemographicsPollAcknowledgmentService;
            _dbContextProvider = dbContextProvider;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            // The filter catches only ArgumentException and JsonException, which are logged and
            // swallowed; other exceptions reach the caller. The try wraps the whole loop, so one
            // of these thrown for any update also skips every update after it.
            try
            {
                var pollingResponse = ConvertToDto<PollDemographicUpdatesResponseDto>(payloadContext.RawReturn);
                // When the response is marked unsuccessful, it goes to the base class with its
                // error message and none of its updates are processed.
                if (!pollingResponse.Success)
                {
                    PollingErrorInResponse(payloadContext, pollingResponse.ErrorMessage);
                    return;
                }

                foreach (var demographicsUpdate in pollingResponse.Updates) ProcessDemographicsUpdate(payloadContext, demographicsUpdate);
            }
            catch (Exception exception) when (exception is ArgumentException or JsonException)
            {
                Logger.Instance().Error(InstanceId + " Response DeserializeObject Error", exception);
            }
        }

        private void ProcessDemographicsUpdate(PayloadContext payloadContext, DemographicsUpdateDto demographicsUpdate)
        {
            // A fresh context per update means each SaveChanges below commits only that update's
            // message or rejection.
            using var objContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
            //Peform Validation to make sure we can Locate and Process this update
            var validationResult = _demographicUpdateMessageCreator.Validate(objContext, demographicsUpdate);

            // This is recorded before the outcome is checked, so accepted and rejected updates are
            // both tracked on the payload context.
            payloadContext.AddPayloadUpdateIdentifier(validationResult, PollingDetailsUpdateType.Person);

            var personId = validationResult.GetUpdatedId(VendorUpdateIdType.PersonId);
            // Both conditions are required: a validation that passes but yields no PersonId is
            // still rejected, with the validation's ResultMessage as the reason.
            if (validationResult.IsSuccess && personId.HasValue)
            {
                _demographicUpdateMessageCreator.CreateMessage(objContext, personId.Value, demographicsUpdate);
                objContext.SaveChanges();
            }
            else
            {
                RejectUpdate(objContext, demographicsUpdate, validationResult.ResultMessage);
            }
        }

        private void RejectUpdate(ObjectContext objectContext,
            DemographicsUpdateDto demographicsUpdate, string rejectReason)
        {
            Logger.Instance().ErrorFormat("InteliChart Received DemographicsUpdate Rejected {0}", rejectReason);

            // The out value is used whether or not parsing succeeded, so a VendorPersonId that is
            // not a Guid still yields identifier parameters and the rejection goes ahead.
            Guid.TryParse(demographicsUpdate.Demographics.VendorPersonId, out var personId);
            var icTransactedIdentifierParameters = _inteliChartDemographicsPollAcknowledgmentService.CreateIcTransactedIdentifierParameters(personId);
            
            var diagnosticDetails = DiagnosticDetailsBuilder.Start()
                .WithReason(rejectReason)
                .WithMessageObjectId(demographicsUpdate.Demographics.VendorPersonId)
                .WithLastName(demographicsUpdate.Demographics.LastName)
                .WithFirstName(demographicsUpdate.Demographics.FirstName)
                .WithIcTransactedIdentifierParameters(icTransactedIdentifierParameters)
                .Build();

            _inteliChartDemographicsPollAcknowledgmentService.Reject(objectContext, demographicsUpdate, diagnosticDetails);

            // Commits what Reject wrote to the context before the caller's using block disposes
            // it.
            objectContext.SaveChanges();
        }
    }
}

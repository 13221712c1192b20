/*
 * Applies polled medical history updates to matched persons and records a rejection for each one
 * that cannot be placed. ProcessSuccessPollResult deserializes the raw return, sends a
 * vendor-reported failure to the base class, and otherwise runs ProcessMedicalHistoryUpdate for
 * each update. That method opens a dedicated object context, validates the update and adds the
 * outcome to the payload context. It then either creates and saves a message for the person, or
 * logs the reason and records a rejection through the acknowledgment service before saving.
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
    public class PollMedicalHistoryUpdates : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly CyviRixlHistoryUpdateMessageCreator _medicalHistoryUpdateMessageCreator;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IInteliChartMedicalHistoryPollAcknowledgmentService _inteliChartMedicalHistoryPollAcknowledgmentService;

        public PollMedicalHistoryUpdates(CyviRixlHistoryUpdateMessageCreator medicalHistoryUpdateMessageCreator,
            IAppServerDbContext dbContextProvider, IInteliChartMedicalHistoryPollAcknowledgmentService inteliChartMedicalHistoryPollAcknowledgmentService,
            IInteliChartLogger logger
        ) : base(dbContextProvider, logger)
        {
            _medicalHistoryUpdateMessageCreator = medicalHistoryUpdateMessageCreator;
            _inteliChartMedicalHistoryPollAcknowledgmentService = inteliChartMedicalHistoryPollAcknowledgmentService;
            _dbContextProvider = dbContextProvider;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            // The catch is limited to ArgumentException and JsonException; all other exceptions
            // propagate. One of these thrown while processing any update also stops the remaining
            // updates, because the loop sits inside the try.
            try
            {
                var pollingResponse = ConvertToDto<PollMedicalHistoryUpdatesResponseDto>(payloadContext.RawReturn);
                // A failed response is handed to the base class with its error message and no
                // update is processed.
                if (!pollingResponse.Success)
                {
                    PollingErrorInResponse(payloadContext, pollingResponse.ErrorMessage);
                    return;
                }

                foreach (var medicalHistoryUpdate in pollingResponse.Updates) ProcessMedicalHistoryUpdate(payloadContext, medicalHistoryUpdate);
            }
            catch (Exception exception) when (exception is ArgumentException or JsonException)
            {
                Logger.Instance().Error("PollMedicalHistoryUpdate DeserializeObject Error", exception);
            }
        }

        private void ProcessMedicalHistoryUpdate(PayloadContext payloadContext, MedicalHistoryUpdateDto medicalHistoryUpdate)
        {
            // A separate context per update keeps each save limited to that update's own changes.
            using var objContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
            //Perform Validation to make sure we can Locate and Process this update
            var validationResult = _medicalHistoryUpdateMessageCreator.Validate(objContext, medicalHistoryUpdate);

            // Recorded regardless of outcome, so the payload context tracks rejected updates as
            // well as accepted ones.
            payloadContext.AddPayloadUpdateIdentifier(validationResult, PollingDetailsUpdateType.Person);

            var personId = validationResult.GetUpdatedId(VendorUpdateIdType.PersonId);
            // Success needs both a passing validation and a resolved PersonId; if either is
            // missing, the update is rejected with ResultMessage as the reason.
            if (validationResult.IsSuccess && personId.HasValue)
            {
                _medicalHistoryUpdateMessageCreator.CreateMessage(objContext, personId.Value, medicalHistoryUpdate);
                objContext.SaveChanges();
            }
            else
            {
                RejectUpdate(objContext, medicalHistoryUpdate, validationResult.ResultMessage);
            }
        }

        private void RejectUpdate(ObjectContext objectContext, MedicalHistoryUpdateDto medicalHistoryUpdate, string rejectReason)
        {
            Logger.Instance().ErrorFormat("InteliChart Received MedicalHistoryUpdate Rejected {0}", rejectReason);
            // Only the reason goes into the diagnostic details for medical history rejections.
            var diagnosticDetails = DiagnosticDetailsBuilder.Start()
                .WithReason(rejectReason)
                .Build();

            _inteliChartMedicalHistoryPollAcknowledgmentService.Reject(objectContext, medicalHistoryUpdate, diagnosticDetails);

            // Commits the rejection written by Reject while the context is still open.
            objectContext.SaveChanges();
        }
    }
}

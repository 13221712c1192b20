/*
 * Polls for patient intake events. The response is converted to PollIntakeEventsResponseDto, and
 * each event is applied by the intake event updater in a fresh object context. The context is
 * saved only when the updater returns true.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollIntakeEvents : InteliChartPollingProcessorBase, IInteliChartPollingProcessor, IServiceInstanceWithInstanceId
    {
        private readonly IcPollIntakeEventValidator _pollIntakeEventValidator;
        private readonly IPatientIntakeEventUpdate _patientIntakeEventUpdate;
        public PollIntakeEvents(IPatientIntakeEventUpdate patientIntakeEventUpdate, IcPollIntakeEventValidator pollIntakeEventValidator, IAppServerDbContext dbContextProvider, IInteliChartLogger logger) : base(dbContextProvider, logger)
        {
            _pollIntakeEventValidator = pollIntakeEventValidator;
            _patientIntakeEventUpdate = patientIntakeEventUpdate;
            SendOnce = true;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                // An ArgumentException or JsonException from the conversion or from any event is
                // only logged. Nothing is recorded on the payload, and the events after it are not
                // processed.
                var result = ConvertToDto<PollIntakeEventsResponseDto>(payloadContext.RawReturn);
                if (result.Success)
                {
                    foreach (var updateDto in result.IntakeEvents)
                    {
                        ProcessUpdate(payloadContext, updateDto);
                    }
                }
                else
                {
                    // A response reporting Success false is logged and recorded as a failed
                    // Unknown result, and a Success send result is downgraded to Failure.
                    PollingErrorInResponse(payloadContext, result.ErrorMessage);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is JsonException)
            {
                Logger.Instance().Error($"{InstanceId} ProcessSuccessPollResult Error", e);
            }
        }

        private void ProcessUpdate(PayloadContext payloadContext, IcPollIntakeEventDto updateDto)
        {
            // A separate context per event keeps one event's changes out of another event's save.
            using (var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                // A false result leaves the context's changes unsaved when it is disposed at the
                // end of the using block.
                if (_patientIntakeEventUpdate.Update(objectContext, payloadContext, updateDto))
                {
                    objectContext.SaveChanges();
                }
            }

        }

    }
}

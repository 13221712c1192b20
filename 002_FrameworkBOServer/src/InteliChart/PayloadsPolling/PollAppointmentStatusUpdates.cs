/*
 * Polls for appointment status updates and applies each one. The raw response is converted to a
 * PollAppointmentStatusUpdatesResponseDto, and each entry goes to the appointment status updater
 * in its own object context. Changes are saved only when Update returns true. A response with
 * Success false is recorded as a failure through PollingErrorInResponse.
 */
using System;
using FrameworkBO.Server.InteliChart.Extensions;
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
    public class PollAppointmentStatusUpdates : InteliChartPollingProcessorBase, IInteliChartPollingProcessor, IServiceInstanceWithInstanceId
    {
        private readonly IAppointmentStatusUpdate _appointmentStatusUpdate;
      
        public PollAppointmentStatusUpdates(IAppointmentStatusUpdate appointmentStatusUpdate, IAppServerDbContext dbContextProvider, IInteliChartLogger logger) : base(dbContextProvider, logger)
        {
            _appointmentStatusUpdate = appointmentStatusUpdate;
            SendOnce = true;
        }
        
        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                // An ArgumentException or JsonException thrown anywhere in this block is logged
                // and swallowed, including one thrown inside a single update, and the remaining
                // entries in the loop are skipped. Other exception types propagate.
                var result = ConvertToDto<PollAppointmentStatusUpdatesResponseDto>(payloadContext.RawReturn);
                if (result.Success)
                {
                    foreach (var updateDto in result.AppointmentStatus)
                    {
                        ProcessUpdate(payloadContext, updateDto);
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, result.ErrorMessage);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is JsonException)
            {
                Logger.Instance().Error($"{InstanceId} ProcessSuccessPollResult Error", e);
            }
        }

        private void ProcessUpdate(PayloadContext payloadContext, IcAppointmentStatusUpdateDto updateDto)
        {
            // Each update gets a fresh context, so one entry's changes are never saved together
            // with another's. When Update returns false, the context is disposed without
            // SaveChanges.
            using (var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                if (_appointmentStatusUpdate.Update(objectContext, payloadContext, updateDto))
                {
                    objectContext.SaveChanges();
                }
            }
        }
    }
}

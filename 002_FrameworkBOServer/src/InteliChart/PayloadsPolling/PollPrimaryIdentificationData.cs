/*
 * Polls for primary identification data. Each returned entry goes to the primary identification
 * update message creator in a fresh object context, which is saved only when Create returns true.
 * Response failures go through PollingErrorInResponse. Conversion or update exceptions are logged
 * and also recorded on the payload.
 */
using System;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollPrimaryIdentificationData : InteliChartPollingProcessorBase, IInteliChartPollingProcessor, IServiceInstanceWithInstanceId
    {
        private readonly IPrimaryIdentificationUpdateMessageCreator _updateMessageCreator;

        public PollPrimaryIdentificationData(IPrimaryIdentificationUpdateMessageCreator primaryIdentificationUpdateMessageCreator, IAppServerDbContext dbContextProvider, IInteliChartLogger logger) : base(dbContextProvider, logger)
        {
            _updateMessageCreator = primaryIdentificationUpdateMessageCreator;
            SendOnce = true;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var result = ConvertToDto<PollPrimaryIdentificationDataResponseDto>(payloadContext.RawReturn);
                if (result.Success)
                {
                    foreach (var updateDto in result.PrimaryIdentificationInfo)
                    {
                        ProcessUpdate(payloadContext, updateDto);
                    }
                }
                else
                {
                    // PollingErrorInResponse records a failed Unknown result and downgrades a
                    // Success send result to Failure.
                    PollingErrorInResponse(payloadContext, result.ErrorMessage);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is JsonException)
            {
                // An ArgumentException or JsonException from any point in the try stops the
                // remaining entries. Other exception types propagate to the caller.
                Logger.Instance().Error($"{InstanceId} Error", e);
                // The exception message becomes a failed result under the Unknown id type with
                // Guid.Empty. SendResult is not touched here, unlike in PollingErrorInResponse.
                var validationResult = new UpdateValidationResult(false) {IsSuccess = false, ResultMessage = e.Message};
                validationResult.AddId(VendorUpdateIdType.Unknown, Guid.Empty);
                payloadContext.AddPayloadUpdateIdentifier(validationResult, PollingDetailsUpdateType.Unknown);
            }
        }
        
        private void ProcessUpdate(PayloadContext payloadContext, IcPrimaryIdentificationInfoDto updateDto)
        {
            // A separate context per entry means each entry is saved or discarded on its own.
            using (var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                // When Create returns false, the context is disposed at the end of the using block
                // without SaveChanges.
                if (_updateMessageCreator.Create(objectContext, payloadContext, updateDto, false))
                {
                    objectContext.SaveChanges();
                }
            }
        }
    }
}

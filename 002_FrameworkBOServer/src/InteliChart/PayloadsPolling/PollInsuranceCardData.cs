/*
 * Polls for insurance card data. Each returned card entry goes to the insurance card update
 * message creator inside its own object context, which is saved only when Create returns true. A
 * conversion or update exception is logged and is also recorded on the payload as a failed result.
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
    public class PollInsuranceCardData : InteliChartPollingProcessorBase, IInteliChartPollingProcessor, IServiceInstanceWithInstanceId
    {
        private readonly IInsuranceCardUpdateMessageCreator _updateMessageCreator;
      
        public PollInsuranceCardData(IInsuranceCardUpdateMessageCreator updateMessageCreator, IAppServerDbContext dbContextProvider, IInteliChartLogger logger) : base(dbContextProvider, logger)
        {
            _updateMessageCreator = updateMessageCreator;
            SendOnce = true;
        }
        
        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                // Success false goes to PollingErrorInResponse, which also downgrades a Success
                // send result to Failure.
                var result = ConvertToDto<PollInsuranceCardDataResponseDto>(payloadContext.RawReturn);
                if (result.Success)
                {
                    foreach (var updateDto in result.InsuranceCardInfo)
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
                // Besides logging, the exception message is recorded as a failed result under the
                // Unknown id type with Guid.Empty, so the failure shows on the payload. SendResult
                // is left unchanged here, unlike in PollingErrorInResponse. Entries after the
                // failing one are not processed.
                var validationResult = new UpdateValidationResult(false) {IsSuccess = false, ResultMessage = e.Message};
                validationResult.AddId(VendorUpdateIdType.Unknown, Guid.Empty);
                payloadContext.AddPayloadUpdateIdentifier(validationResult, PollingDetailsUpdateType.Unknown);
            }
        }

        private void ProcessUpdate(PayloadContext payloadContext, IcInsuranceCardInfoDto updateDto)
        {
            // The using declaration disposes the context when the method returns, after the
            // optional SaveChanges.
            using var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
            // When Create returns false, the context is disposed without saving.
            if (_updateMessageCreator.Create(objectContext, payloadContext, updateDto, false))
            {
                objectContext.SaveChanges();
            }
        }
    }
}

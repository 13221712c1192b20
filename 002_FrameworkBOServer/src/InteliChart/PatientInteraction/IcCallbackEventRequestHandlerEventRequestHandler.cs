/*
 * Accepts callback events and queues them for background processing under the given processor
 * name. A request is refused with 503 when the scheduled task processor job is missing or
 * inactive. When a vendor id is required, a request whose vendor id is blank or differs from the
 * configured value is refused with 400. The second ReceivedAsync overload wraps a delegate
 * response's VendorID in a request and always forwards with the vendor check on. Accepted requests
 * are serialized to JSON and enqueued in a fresh object context.
 */
using AppService.Core.Models.InteliChart;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.InteliChart.ClientServices;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System.Net;
using System.Threading.Tasks;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class IcCallbackEventRequestHandlerEventRequestHandler : IIcCallbackEventRequestHandler<IcCallbackEventRequestDto>
    {
        private readonly IIcBackgroundTaskQueueService _backgroundTaskQueueService;
        private readonly IInteliChartConfigurationService _configurationService;
        private readonly IAppServerDbContext _dbContextProvider;

        public IcCallbackEventRequestHandlerEventRequestHandler(IIcBackgroundTaskQueueService backgroundTaskQueueService, IInteliChartConfigurationService configurationService, IAppServerDbContext dbContextProvider)
        {
            _backgroundTaskQueueService = backgroundTaskQueueService;
            _configurationService = configurationService;
            _dbContextProvider = dbContextProvider;
        }

        /// <summary>
        /// The job check runs first, so while the job is inactive even a request with a bad vendor
        /// id gets 503 rather than 400.
        /// </summary>
        public async Task<CommandResult<IcCallbackEventResponseDto>> ReceivedAsync(IcCallbackEventRequestDto callbackEventRequest, string processorName, bool isPriority = false, bool requiresVendorId = true)
        {
            if (!IsTaskProcessorJobActive())
            {
                return CommandResult.Failure<IcCallbackEventResponseDto>(processorName + " callback not available at this time.", (int?)HttpStatusCode.ServiceUnavailable);
            }

            if (requiresVendorId)
            {
                if (!ValidateVendorId(callbackEventRequest.VendorId?.EncryptedValue))
                {
                    return CommandResult.Failure<IcCallbackEventResponseDto>(processorName + " specified VendorId is Invalid or missing.", (int?)HttpStatusCode.BadRequest);
                }
            }

            using (var objectContext = _dbContextProvider.GetDefaultObjectContext("IcCallbackEventRequestHandler." + nameof(ReceivedAsync)))
            {
                // The whole request DTO is enqueued as JSON and success is returned once the
                // enqueue completes.
                await _backgroundTaskQueueService.EnqueueAsync(objectContext, processorName, SerializeParameters(callbackEventRequest), isPriority, 1);
                return CommandResult.Success<IcCallbackEventResponseDto>(new IcCallbackEventResponseDto() { Success = true });
            }
        }

        public async Task<CommandResult<IcCallbackEventResponseDto>> ReceivedAsync(IcEventDelgateResponseDto eventDelgateResponse, string processorName, bool isPriority = false)
        {
            var eventRequest = new IcCallbackEventRequestDto(eventDelgateResponse.VendorID);
            return await ReceivedAsync(eventRequest, processorName, isPriority, true);
        }

        /// <summary>
        /// Fails when either the incoming or the configured value is blank. Otherwise it uses
        /// string.Equals, an ordinal, case-sensitive match, so "ABC" against configured "abc"
        /// fails.
        /// </summary>
        private bool ValidateVendorId(string vendorId)
        {
            if (string.IsNullOrWhiteSpace(vendorId))
            {
                return false;
            }

            var configuredVendorId = _configurationService.GetVendorID();
            if (string.IsNullOrWhiteSpace(configuredVendorId))
            {
                return false;
            }

            return vendorId.Equals(configuredVendorId);
        }

        /// <summary>
        /// Active only when the schedule record is found and its Inactive flag is false; a missing
        /// record counts as inactive.
        /// </summary>
        private bool IsTaskProcessorJobActive()
        {
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                return new JobScheduleFactory(objectContext).FindObject(SystemGuid.PremiumPatientPortalTaskProcessorJobScheduleUid) is { Inactive: false };
            }
        }

        /// <summary>
        /// A null request serializes to null rather than to the JSON text "null".
        /// </summary>
        private static string SerializeParameters(IcCallbackEventRequestDto parameters)
        {
            return parameters is not null
                ? Newtonsoft.Json.JsonConvert.SerializeObject(parameters)
                : null;
        }
    }
}

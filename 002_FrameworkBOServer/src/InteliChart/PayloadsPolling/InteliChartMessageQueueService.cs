/*
 * Turns a form-reviewed notice into a queued background task. The DTO is checked for a non-empty
 * encrypted form submission id, serialized to JSON and handed to the background task queue under
 * the "MarkFormReviewed" name, so any sending happens after this call returns.
 */
using AppService.Core.Models.Messages.Commands;
using FrameworkBO.Server.InteliChart.Models.Forms;
using IBackgroundTaskQueueService=cyviRix.FrameworkBO.InteliChart.ClientServices.IIcBackgroundTaskQueueService;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class InteliChartMessageQueueService : IInteliChartMessageQueueService
    {
        private readonly IBackgroundTaskQueueService _icBackgroundTaskQueueService;

        public InteliChartMessageQueueService(IBackgroundTaskQueueService icBackgroundTaskQueueService)
        {
            _icBackgroundTaskQueueService = icBackgroundTaskQueueService;
        }

        public void CreateMessageQueue(ObjectContext objectContext, MarkFormReviewedDto markFormReviewedDto)
        {
            // An invalid DTO is dropped silently, and the caller gets no signal that nothing was
            // queued.
            if (!Valid(markFormReviewedDto))
            {
                return;
            }
            string payLoad = JsonConvert.SerializeObject(markFormReviewedDto);
            _icBackgroundTaskQueueService.Enqueue(objectContext, "MarkFormReviewed", payLoad, false, 1);
        }
        
        private static bool Valid(MarkFormReviewedDto markFormReviewedDto)
        {
            // Both the DTO and its FormSubmissionId are dereferenced, so neither may be null when
            // this runs.
            return !string.IsNullOrEmpty(markFormReviewedDto.FormSubmissionId.EncryptedValue);
        }
    }
}

/*
 * Serializes a mark-form-reviewed DTO to JSON and enqueues it on the background task queue under
 * the task name "MarkFormReviewed". DTOs whose form submission id lacks an encrypted value are
 * skipped without error.
 */
using cyviRix.FrameworkBO.InteliChart.ClientServices;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling.Forms
{
    public class InteliChartMessageQueueService : IInteliChartMessageQueueService
    {
        private readonly IIcBackgroundTaskQueueService _icBackgroundTaskQueueService;

        public InteliChartMessageQueueService(IIcBackgroundTaskQueueService icBackgroundTaskQueueService)
        {
            _icBackgroundTaskQueueService = icBackgroundTaskQueueService;
        }

        public void CreateMessageQueue(ObjectContext objectContext, Models.Forms.MarkFormReviewedDto markFormReviewedDto)
        {
            if (!Valid(markFormReviewedDto))
            {
                return;
            }

            var plainTextMessage = Newtonsoft.Json.JsonConvert.SerializeObject(markFormReviewedDto);

            // The same objectContext the caller received is passed through, so the enqueue belongs
            // to that caller's context.
            _icBackgroundTaskQueueService.Enqueue(objectContext, "MarkFormReviewed", plainTextMessage, false, 1);
        }

        private static bool Valid(Models.Forms.MarkFormReviewedDto markFormReviewedDto)
        {
            // A null or empty EncryptedValue makes the DTO invalid, and CreateMessageQueue returns
            // without enqueuing anything.
            return !string.IsNullOrEmpty(markFormReviewedDto.FormSubmissionId.EncryptedValue);
        }
    }
}

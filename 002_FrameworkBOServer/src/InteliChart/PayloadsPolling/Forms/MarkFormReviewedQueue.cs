/*
 * Turns an approved message update into a request to mark the linked portal form as reviewed.
 * Queue ignores everything except approved messages with the premium patient portal form
 * attachment type. It then loads the message by id and deserializes its MessageXML into a
 * FormSubmissionResponseDto. Finally it hands a MarkFormReviewedDto to the message queue service,
 * with the approving provider's id as the vendor user.
 */
using AppService.Core.Models.Messages;
using AppService.Core.Models.Messages.Commands;
using FrameworkBO.Server.InteliChart.Models.Forms;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling.Forms
{
    public class MarkFormReviewedQueue : IMarkFormReviewedQueue
    {
        private readonly IInteliChartMessageQueueService _messageQueueService;

        public MarkFormReviewedQueue(IInteliChartMessageQueueService inteliChartMessageQueueService)
        {
            _messageQueueService = inteliChartMessageQueueService;
        }

        public void Queue(ObjectContext objectContext, UpdateAAMessageCommandDto commandDto)
        {
            // A null context or command, any other status, or any other attachment type returns
            // silently.
            if (objectContext == null || commandDto == null || commandDto.Status != MessageStatus.Approved || commandDto.AttachmentTypeUid != SystemGuid.AttachmentTypePremiumPatientPortalForm)
            {
                return;
            }

            var message = new MessageFactory(objectContext).FindObject(commandDto.Id);
            // A message that is not found, or whose MessageXML is null, yields no submission, so
            // nothing is queued.
            var formSubmission = message?.MessageXML == null ? null : XElementObjectSerializer.FromXmlString<FormSubmissionResponseDto>(message.MessageXML);
            if (formSubmission != null)
            {
                var markFormReviewedDto = new MarkFormReviewedDto()
                {
                    FormSubmissionId = formSubmission.Id,
                    VendorUserId = commandDto.ApproveProviderUid.ToString(),
                    IsReviewed = true
                };
                _messageQueueService.CreateMessageQueue(objectContext, markFormReviewedDto);
            }
        }
    }
}

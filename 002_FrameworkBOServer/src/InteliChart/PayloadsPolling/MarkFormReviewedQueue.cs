/*
 * Queues a "mark form reviewed" notice when a message carrying a patient portal form is approved.
 * The stored message's XML is read back into a form submission response. Its id and the approving
 * provider are copied into a MarkFormReviewedDto, which the message queue service validates and
 * enqueues.
 */
using AppService.Core.Models.Messages.Commands;
using cyviRix.Framework.Xml;
using FrameworkBO.Server.InteliChart.Models.Forms;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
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
            // Ignores a null context or command, and any command that is not an approved one for
            // the premium patient portal form attachment type.
            if (objectContext == null || commandDto == null || commandDto.Status != AppService.Core.Models.Messages.MessageStatus.Approved ||
                commandDto.AttachmentTypeUid != SystemGuid.AttachmentTypePremiumPatientPortalForm)
            {
                return;
            }
            var message = new MessageFactory(objectContext).FindObject(commandDto.Id);
            // A missing message or missing XML leaves formDto null, so nothing is queued.
            var formDto = message?.MessageXML is null
                            ? null
                            : XElementObjectSerializer.FromXmlString<FormSubmissionResponseDto>(message.MessageXML);
            if (formDto is not null)
            {
                var markFormReviewedDto = new MarkFormReviewedDto
                {
                    FormSubmissionId = formDto.Id,
                    VendorUserId = commandDto.ApproveProviderUid.ToString(),
                    IsReviewed = true
                };
                _messageQueueService.CreateMessageQueue(objectContext, markFormReviewedDto);
            }
        }
    }
}

/*
 * Reads and updates SendGrid event settings. Each operation is wrapped in its own request object
 * and passed to the shared ISendGridNorsaviaService, which returns an EventResponse.
 */
using FrameworkBO.Server.Email.Providers.SendGrid.Interfaces;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using cyviRix.Framework.Reporting;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    public class EventService : IEventService
    {
        private readonly ISendGridNorsaviaService _sendGridNorsaviaService;

        public EventService(
            ISendGridNorsaviaService sendGridNorsaviaService
        )
        {
            _sendGridNorsaviaService = sendGridNorsaviaService;
        }

        /// <summary>
        /// Each call opens a sub-log named after the operation under the caller's log; workflowLog
        /// defaults to null when the caller passes none.
        /// </summary>
        public EventResponse Get(WorkflowLog workflowLog = null)
        {
            var workflowSubLog = WorkflowLog.Create("EventService.Get", workflowLog);
            var request = new EventGetRequest();
            return _sendGridNorsaviaService.Process<EventResponse>(request, workflowSubLog);
        }

        public EventResponse Patch(EventContent eventContent, WorkflowLog workflowLog = null)
        {
            var workflowSubLog = WorkflowLog.Create("EventService.Patch", workflowLog);
            var request = new EventPatchRequest(eventContent);
            return _sendGridNorsaviaService.Process<EventResponse>(request, workflowSubLog);
        }
    }
}

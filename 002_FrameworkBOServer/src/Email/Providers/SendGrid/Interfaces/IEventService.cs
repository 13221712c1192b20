/*
 * Reads the SendGrid event settings and patches them with new EventContent. Both return an
 * EventResponse and take an optional WorkflowLog.
 */
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using cyviRix.Framework.Reporting;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Interfaces
{
    public interface IEventService
    {
        EventResponse Get(WorkflowLog workflowLog = null);
        EventResponse Patch(EventContent eventContent, WorkflowLog workfloLog = null);
    }
}

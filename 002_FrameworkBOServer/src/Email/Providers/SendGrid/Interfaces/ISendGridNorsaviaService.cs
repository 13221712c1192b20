/*
 * Processes a Norsavia SendGrid request and returns a response of a type the caller chooses.
 * TResponse must implement ISendGridNorsaviaResponse and have a parameterless constructor, so an
 * implementation can create it with new TResponse(). GetIsSetup reports readiness, and WorkflowLog
 * is optional.
 */
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Repositories.Models;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.FrameworkBO.Services.Notifications.Models;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.ListRecipient;
using ISendGridNorsaviaResponse = cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses.ISendGridNorsaviaResponse;

namespace FrameworkBO.Server.Email.Providers.SendGrid.Interfaces
{
    /// <summary>
    /// Base interface for all norsavia SendGrid notification service
    /// </summary>
    public interface ISendGridNorsaviaService
    {
        bool GetIsSetup();
        TResponse Process<TResponse>(SendGridNorsaviaRequestBase request, WorkflowLog workflowLog = null) where TResponse : ISendGridNorsaviaResponse, new();
    }
}

using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Requests;
using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces
{
    /// <summary>
    /// Service notify user of status of the Clientid is available for use service communication.
    /// </summary>
    public interface ISendGridNorsaviaService
    {
        /// <summary>
        /// Check this before Process so calls are made only when the client id is set up.
        /// </summary>
        bool GetIsSetup();

        /// <summary>
        /// Process raw request string that some sendgrid objects expect and parse it to a return value object.
        /// </summary>
        TResponse Process<TResponse>(SendGridNorsaviaRequestBase request) 
            where TResponse : ISendGridNorsaviaResponse, new();
    }
}

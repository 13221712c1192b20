using cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses;

namespace cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Interfaces
{
    /// <summary>
    /// https://sendgrid.com/docs/API_Reference/Webhooks/index.html#-Settings-PATCH
    /// Provides a settings endpoint for event webhooks for a specified user.
    /// </summary>
    public interface IEventService
    {
        /// <summary>
        /// Retrieves it's current follow up tracking settings for Event Webhooks.
        /// </summary>
        /// <returns></returns>
        EventResponse Get();

        /// <summary>
        /// Updating this option allows you to change your follow up tracking configuration for Event Webhooks.
        /// </summary>
        /// <param name="eventContent"></param>
        /// <returns></returns>
        EventResponse Patch(EventContent eventContent);
    }
}

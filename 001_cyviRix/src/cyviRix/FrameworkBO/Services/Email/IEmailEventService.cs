namespace cyviRix.FrameworkBO.Services.Email
{
    /// <summary>
    /// Turns on delivery events from the email provider.
    /// </summary>
    public interface IEmailEventService
    {
        /// <summary>
        /// In case we stop using the webhook but still want to receive email events there is a method
        /// provided at Patch endpoint https://api.sendgrid.com/v3/user/webhooks/event/settings that will
        /// work if we update the provider in any way.
        ///
        /// This method will activate the email provider event bundle by settings AppSettings.SendGridEventWebhookEnabled
        /// to true. 
        /// </summary>
        /// <returns></returns>
        bool ActivateEmailProviderEvents();
    }
}

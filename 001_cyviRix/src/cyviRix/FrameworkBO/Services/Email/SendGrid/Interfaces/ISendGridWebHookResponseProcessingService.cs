namespace cyviRix.FrameworkBO.Services.Email.SendGrid.Interfaces
{
    /// <summary>
    /// Used to process service request coming from sendgrid.
    ///
    /// It will verify the request string;
    /// </summary>
    public interface ISendGridWebHookResponseProcessingService
    {
        /// <summary>
        /// Validity is reported on the returned response rather than thrown.
        /// </summary>
        ISendGridWebHookResponse Process(string sendGridWebHookResponse);
    }
}

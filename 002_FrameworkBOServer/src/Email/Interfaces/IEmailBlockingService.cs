
namespace FrameworkBO.Server.Email.Interfaces
{
    /// <summary>
    /// A single global switch that stops all outgoing email while it is set.
    /// </summary>
    public interface IEmailBlockingService
    {
        /// <summary>
        /// returns if sending email is blocked
        /// </summary>
        bool IsEmailBlocked();

        /// <summary>
        /// set the email blocked key
        /// </summary>
        void SetEmailBlocked();

        /// <summary>
        /// Reset the email blocked key
        /// </summary>
        bool ResetEmailBlocked();
    }
}

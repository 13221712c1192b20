/*
 * Declares an internal class with no members in the SendGrid provider namespace.
 */
namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    class SendGridActivationService
    {
    }
}

/*
 * Pairs a username with a password for a domain administrator account.
 */
namespace FrameworkBO.Util.DirectMail.Nitor
{
    public class DomainAdminAccount
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}

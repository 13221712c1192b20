/*
 * Declares one operation: creating mailboxes from a CreateMailboxArgs value.
 */
namespace cyviRix.FrameworkBO.Services.IntegrationPartner.Interfaces
{
    public interface IIntegrationPartnerService
    {
        void CreateMailboxes(CreateMailboxArgs createMailboxArgs);
    }
}

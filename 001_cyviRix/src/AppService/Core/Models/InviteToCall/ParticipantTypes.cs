/*
 * Two participant kinds. Contact is 0 and Provider is 1, so an unset value reads Contact.
 */
namespace AppService.Core.Models.InviteToCall
{
    public enum ParticipantTypes
    {
        Contact,
        Provider
    }
}

/*
 * Declares no members, so an instance carries no data.
 */
namespace AppService.Core.Models.IMO.Common.Commands
{
    public class ImoGender
    {
    }
}

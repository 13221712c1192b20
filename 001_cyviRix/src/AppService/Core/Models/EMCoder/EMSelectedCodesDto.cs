/*
 * Declares no members, so an instance carries nothing beyond its type.
 */
namespace AppService.Core.Models.EMCoder
{
    public class EMSelectedCodesDto
    {
    }
}

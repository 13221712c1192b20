/*
 * Declares a class with no members, so it holds no data.
 */
namespace AppService.Core.Models.Providers
{
    public class ProviderSignatureDto
    {
    }
}

/*
 * Declares a claim format value type that has no members.
 */
namespace AppService.Core.Models.Financials.ClaimFormatValue
{
    public class ClaimFormatValueDto
    {
    }
}

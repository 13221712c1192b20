/*
 * Declares no members, so an instance of it carries no data.
 */
namespace AppService.Core.Models.IntegrationPartners
{
    public class HIEPatientDto
    {
    }
}

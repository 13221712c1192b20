/*
 * Declares no members, so an instance carries no data.
 */
namespace AppService.Core.Models.HL7.Tool
{
    public class InterfaceLaboratoryDto
    {
    }
}

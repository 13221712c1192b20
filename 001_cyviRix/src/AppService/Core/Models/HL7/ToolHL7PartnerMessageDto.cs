/*
 * Declares no members, so an instance carries no data.
 */
namespace AppService.Core.Models.HL7
{
    public class ToolHL7PartnerMessageDto
    {
    }
}

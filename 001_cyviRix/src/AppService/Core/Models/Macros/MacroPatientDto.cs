/*
 * Declares no members, so it carries no patient data.
 */
namespace AppService.Core.Models.Macros
{
    public class MacroPatientDto
    {
    }
}

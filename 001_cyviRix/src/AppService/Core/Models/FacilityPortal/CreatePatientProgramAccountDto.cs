/*
 * Declares a patient program account type that has no members.
 */
namespace AppService.Core.Models.FacilityPortal
{
    public class CreatePatientProgramAccountDto
    {
    }
}

namespace AppService.Core.Models.PatientPortal
{
    public class PatientPortalMessageConfigurationDto
    {
    }
}

namespace AppService.Core.Models.FindControl
{
    public class ControlConfigSettingDto
    {
    }
}

namespace AppService.Core.Models.Security
{
    public class ComplexPermissionResultDto
    {
    }
}

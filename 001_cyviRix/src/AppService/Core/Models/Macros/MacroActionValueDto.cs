namespace AppService.Core.Models.Macros
{
    public class MacroActionValueDto
    {
    }
}

namespace AppService.Core.Models.FND.Macros
{
    public class MacroAddProceduresDto
    {
    }
}

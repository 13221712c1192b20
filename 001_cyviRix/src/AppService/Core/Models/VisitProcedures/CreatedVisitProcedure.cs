namespace AppService.Core.Models.VisitProcedures
{
    public class CreatedVisitProcedure
    {
    }
}

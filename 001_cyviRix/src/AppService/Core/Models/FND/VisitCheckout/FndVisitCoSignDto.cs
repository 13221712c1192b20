namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndVisitCoSignDto
    {
    }
}

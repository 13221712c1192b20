namespace AppService.Core.Models.FND
{
    public class IplDuplicates
    {
    }
}

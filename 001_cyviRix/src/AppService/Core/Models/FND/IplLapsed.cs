namespace AppService.Core.Models.FND
{
    public class IplLapsed
    {
    }
}

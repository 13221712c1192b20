namespace AppService.Core.Models.FND
{
    public class IplRelated
    {
    }
}

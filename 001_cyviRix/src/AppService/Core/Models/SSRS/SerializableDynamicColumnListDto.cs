namespace AppService.Core.Models.SSRS
{
    public class SerializableDynamicColumnListDto
    {
    }
}

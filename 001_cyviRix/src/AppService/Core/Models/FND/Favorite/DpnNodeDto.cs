namespace AppService.Core.Models.FND.Favorite
{
    public class DpnNodeDto
    {
    }
}

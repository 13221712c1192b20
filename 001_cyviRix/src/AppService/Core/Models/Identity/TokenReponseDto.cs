namespace AppService.Core.Models.Identity
{
    public class TokenReponseDto
    {
    }
}

namespace AppService.Core.Models.Identity
{
    public class TokenReponseDto
    {
        public object Access_token { get; set; }
    }
}

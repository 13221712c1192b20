namespace AppService.Core.Models.Identity
{
    public class PushedAuthenticationRequestResponseDto
    {
        public object RequestUri { get; set; }
    }
}

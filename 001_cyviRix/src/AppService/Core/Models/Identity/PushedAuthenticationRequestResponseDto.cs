/*
 * Response holding one value, RequestUri, as a plain string.
 */
namespace AppService.Core.Models.Identity
{
    public class PushedAuthenticationRequestResponseDto
    {
        public string RequestUri { get; set; }
    }
}

/*
 * Result of building an info link: the URL, whether it is valid, and an error message.
 */
namespace AppService.Core.Models.FNC.Rx
{
    public class InfoButtonDto
    {
        public string ErrorMessage { get; set; }
        public bool IsUrlValid { get; set; }
        public string Url { get; set; }
    }
}

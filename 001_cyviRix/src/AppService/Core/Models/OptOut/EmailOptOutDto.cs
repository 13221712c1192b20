/*
 * An email address paired with an access code, both as plain strings.
 */
namespace AppService.Core.Models.OptOut
{
    public class EmailOptOutDto
    {
        public string AccessCode { get; set; }
        public string EmailAddress { get; set; }
    }
}

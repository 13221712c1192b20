/*
 * Gender entry: string ID, external ID and an AnsiCode string.
 */
namespace AppService.Core.Models.Lists
{
    public class GenderDto
    {
        public string AnsiCode { get; set; }
        public string ExternalId { get; set; }
        public string Id { get; set; }
    }
}

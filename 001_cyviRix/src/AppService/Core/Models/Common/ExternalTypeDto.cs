/*
 * A plain id-and-name pair, both held as strings.
 */
namespace AppService.Core.Models.Common
{
    public class ExternalTypeDto
    {
        public string Id { get; set; }
        public string Name { get; set; }
    }
}

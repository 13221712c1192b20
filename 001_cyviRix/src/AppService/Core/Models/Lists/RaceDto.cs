/*
 * Race lookup entry with only a string ID and a description.
 */
namespace AppService.Core.Models.Lists
{
    public class RaceDto
    {
        public string Description { get; set; }
        public string Id { get; set; }
    }
}

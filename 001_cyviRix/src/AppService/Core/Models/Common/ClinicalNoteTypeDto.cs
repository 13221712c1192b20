/*
 * A clinical note type with id, external id and name.
 */
namespace AppService.Core.Models.Common
{
    public class ClinicalNoteTypeDto
    {
        public string ExternalId { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
    }
}

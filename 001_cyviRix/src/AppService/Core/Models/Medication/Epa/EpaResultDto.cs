/*
 * Result carrying only a Status string, with no fixed set of values.
 */
namespace AppService.Core.Models.Medication.Epa
{
    public class EpaResultDto
    {
        public string Status { get; set; }
    }
}

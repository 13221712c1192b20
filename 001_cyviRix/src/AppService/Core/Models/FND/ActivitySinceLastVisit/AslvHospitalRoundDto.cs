/*
 * Identifies a hospital round by a string id only.
 */
namespace AppService.Core.Models.FND.ActivitySinceLastVisit
{
    public class AslvHospitalRoundDto
    {
        public string HospitalRoundId { get; set; }
    }
}

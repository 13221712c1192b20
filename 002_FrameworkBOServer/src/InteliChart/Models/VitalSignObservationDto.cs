/*
 * One vital sign reading: its type, a string value and a coded identifier.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class VitalSignObservationDto
    {
        public VitalSignObservationType vitalSignObservationType;
        public string vitalSignObservationValue;
        public SystemCodeDto VitalSignCode;
    }
}

/*
 * Chart update entity kinds with explicit, gapped numbers from 1 to 16, so the default value 0
 * names no member.
 */
namespace cyviRix.FrameworkBO.InteliChart.Models
{
    public enum ChartUpdateEntityType
    {
        Address = 1,
        Demographics = 4,
        Email = 5,
        Phone = 8,
        FamilyHistory = 11,
        MedicalHistory = 14,
        SocialHistory = 16
    }
}

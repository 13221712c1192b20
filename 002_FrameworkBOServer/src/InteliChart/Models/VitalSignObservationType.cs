/*
 * Names vital-sign observation kinds by explicit integer. Values run from 2 to 20 with 11 skipped,
 * so casting 0, 1 or 11 gives an unnamed value, and default(VitalSignObservationType) matches no
 * member.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    // lined up with cyviRix.FrameworkBO.DataMapping.Models.VitalSignObservationType
    public enum VitalSignObservationType
    {
        BMI = 2,
        BPDiastolic = 3,
        BPSystolic = 4,
        /// <summary>
        /// The unit is part of the member name here, as it is in TemperatureFarenheit and
        /// WeightGrams.
        /// </summary>
        HeightCentimeters = 5,
        PulseRate = 6,
        RespirationRate = 7,
        TemperatureFarenheit = 8,
        WeightGrams = 9,
        PulseOximetry = 10, // WebVisit_VitalSignPulseOximetry
        OxygenLevelTypePercentage = 12, // WebVisit_VitalSignPulseOximetry
        OxygenLevelTypeLiters = 13, // wasn't used 
        OxygenLevelTypemmHg = 14, // wasn't used
        BPInterpretation = 15, // could be multiple? "Abnormal_BPHigh"
        WeightInterpretation = 16,
        BmiInterpretation = 17,
        PulseRateInterpretation = 18,
        HeadOccipitalFrontalCircumference = 19, // (baby)
        WeightForLengthPercentile = 20  // (baby)
    }
}

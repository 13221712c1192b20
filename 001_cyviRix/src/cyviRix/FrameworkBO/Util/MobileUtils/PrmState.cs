/*
 * Three public static string fields, each holding its own name as text.
 */
namespace cyviRix.FrameworkBO.Util.MobileUtils
{
public static class PrmState
{
    public static string HxTab = "HxTab";
    public static string RxTab = "RxTab";
    public static string PatientMedicationHistory = "PatientMedicationHistory";
}
}

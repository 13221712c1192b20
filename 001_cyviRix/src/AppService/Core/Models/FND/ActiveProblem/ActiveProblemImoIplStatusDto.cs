/*
 * Trial days left, plus the shown, enabled and checked state of the categorized checkbox.
 */
namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemImoIplStatusDto
    {
        public int DaysLeftFreeTrial { get; set; }
        public bool EnabledCategorizedCheckBox { get; set; }
        public bool IsCategorizedChecked { get; set; }
        public bool ShowCategorizedCheckBox { get; set; }
    }
}

/*
 * The active problem list as sent to the view: the problem items, the column layout, HCC totals
 * overall and by category, the report year, a read-only flag, and whether to show the model
 * category; category totals and ContainsSuspected are untyped.
 */
using AppService.Core.Models.FNC;

namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemDto
    {
        public ActiveProblemItemDto[] ActiveProblemItems { get; set; }
        public ColumnItemDto<ActiveProblemColumns>[] ColumnItems { get; set; }
        public object ContainsSuspected { get; set; }
        public decimal HCCActiveHistoryTotal { get; set; }
        public decimal HCCDiseaseTotal { get; set; }
        public object HccActiveHistoryCategoryTotal { get; set; }
        public object HccCategoryTotal { get; set; }
        public bool ReadOnly { get; set; }
        public string ReportYear { get; set; }
        public bool ShowHccModelCat { get; set; }
    }
}

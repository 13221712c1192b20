/*
 * Detail for one code: a Code10 string, a DxDto detail, the category total and model category, a
 * current-visit flag and a double value.
 */
namespace AppService.Core.Models.HCCDisease
{
    public class HCCResultDetailDto
    {
        public string Code10 { get; set; }
        public cyviRix.Prm.BusinessObject.DxDto DxDetail { get; set; }
        public int HccCategoryTotal { get; set; }
        public int HccModelCat { get; set; }
        public bool InCurrentVisit { get; set; }
        public double Value { get; set; }
    }
}

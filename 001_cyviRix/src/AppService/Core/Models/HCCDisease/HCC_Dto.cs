/*
 * One entry: a category, a DxDto detail, a double HCC value, a model category and a current-visit
 * flag.
 */
namespace AppService.Core.Models.HCCDisease
{
    public class HCC_Dto
    {
        public string Category { get; set; }
        public cyviRix.Prm.BusinessObject.DxDto DxDetail { get; set; }
        public double HCC { get; set; }
        public int HccModelCat { get; set; }
        public bool InCurrentVisit { get; set; }
    }
}

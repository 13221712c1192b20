/*
 * One result entry: a category name, a DxDto detail, a model category number, a current-visit flag
 * and a double value.
 */
namespace AppService.Core.Models.HCCDisease
{
    public class HCCResult
    {
        public string CategoryName { get; set; }
        public cyviRix.Prm.BusinessObject.DxDto DxDetail { get; set; }
        public int HccModelCat { get; set; }
        public bool InCurrentVisit { get; set; }
        public double Value { get; set; }
    }
}

namespace AppService.Core.Models.HCCDisease
{
    public class HCC_Dto
    {
        public string Category { get; set; }
        public HCCResultDetailDto DxDetail { get; set; }
        public double HCC { get; set; }
        public object HccCategoryTotal { get; set; }
        public string HccModelCat { get; set; }
        public bool InCurrentVisit { get; set; }
        public int Value { get; set; }
    }
}

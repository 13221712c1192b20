namespace AppService.Core.Models.HCCDisease
{
    public class HCCResultDetailDto
    {
        public string Code10 { get; set; }
        public object DxDetail { get; set; }
        public int HccCategoryTotal { get; set; }
        public int HccModelCat { get; set; }
        public bool InCurrentVisit { get; set; }
        public int Value { get; set; }
    }
}

namespace AppService.Core.Models.HCCDisease
{
    public class HCC_Dto
    {
        public string Category { get; set; }
        public object DxDetail { get; set; }
        public object HCC { get; set; }
        public int HccModelCat { get; set; }
        public bool InCurrentVisit { get; set; }
    }
}

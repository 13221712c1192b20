namespace AppService.Core.Models.HCCDisease
{
    public class HCCDiseaseResult
    {
        public string Description { get; set; }
        public double DiseaseHCCTotal { get; set; }
        public object HccCategoryTotal { get; set; }
        public object ResultValues { get; set; }
        public string Version { get; set; }
        public int Year { get; set; }
    }
}

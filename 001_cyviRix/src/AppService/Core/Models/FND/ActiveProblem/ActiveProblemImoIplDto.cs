namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemImoIplDto
    {
        public ActiveProblemImoIplStatusDto ActiveProblemImoIplStatus { get; set; }
        public ActiveProblemItemDto[] ActiveProblemItems { get; set; }
        public AppService.Core.Models.FND.IplCategories[] Categories { get; set; }
        public AppService.Core.Models.FNC.ColumnItemDto<ActiveProblemColumns>[] ColumnItems { get; set; }
        public object ContainsSuspected { get; set; }
        public AppService.Core.Models.FND.IplDuplicates[] Duplicates { get; set; }
        public decimal HCCActiveHistoryTotal { get; set; }
        public decimal HCCDiseaseTotal { get; set; }
        public object HccActiveHistoryCategoryTotal { get; set; }
        public object HccCategoryTotal { get; set; }
        public AppService.Core.Models.FND.IplLapsed[] Lapsed { get; set; }
        public AppService.Core.Models.FND.IplRelated[] Related { get; set; }
        public int ReportYear { get; set; }
        public bool ShowCleanupBanner { get; set; }
        public bool ShowHccModelCat { get; set; }
    }
}

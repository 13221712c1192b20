/*
 * The categorized problem list view: items, columns and HCC totals as in ActiveProblemDto, plus
 * categories, duplicate, lapsed and related groupings, a status block, and whether to show the
 * cleanup banner.
 */
using AppService.Core.Models.FNC;
using AppService.Core.Models.FND;

namespace AppService.Core.Models.FND.ActiveProblem
{
    public class ActiveProblemImoIplDto
    {
        public ActiveProblemImoIplStatusDto ActiveProblemImoIplStatus { get; set; }
        public ActiveProblemItemDto[] ActiveProblemItems { get; set; }
        /// <summary>
        /// Categories, Duplicates, Lapsed and Related are arrays that stay null when unset, so
        /// check them before iterating.
        /// </summary>
        public IplCategories[] Categories { get; set; }
        public ColumnItemDto<ActiveProblemColumns>[] ColumnItems { get; set; }
        public object ContainsSuspected { get; set; }
        public IplDuplicates[] Duplicates { get; set; }
        public decimal HCCActiveHistoryTotal { get; set; }
        public decimal HCCDiseaseTotal { get; set; }
        public object HccActiveHistoryCategoryTotal { get; set; }
        public object HccCategoryTotal { get; set; }
        public IplLapsed[] Lapsed { get; set; }
        public IplRelated[] Related { get; set; }
        public string ReportYear { get; set; }
        /// <summary>
        /// Unlike ActiveProblemDto this type has no ReadOnly flag.
        /// </summary>
        public bool ShowCleanupBanner { get; set; }
        public bool ShowHccModelCat { get; set; }
    }
}

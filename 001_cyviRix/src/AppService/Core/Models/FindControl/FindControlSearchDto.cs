/*
 * Carries one find-control search request: the text, an inactive flag, required and extra
 * conditions, and optional overrides for the row limit and the prepopulate mode.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlSearchDto
    {
        public FindControlAdditionalSearchParametersDto AdditionalSearchParameters { get; set; }
        /// <summary>
        /// Nullable, so a missing override can be told apart from an explicit 0.
        /// </summary>
        public int? MaxRowsOverride { get; set; }
        public bool Prepopulate { get; set; }
        public cyviRix.Prm.BusinessObject.ListFindControlBehaviorBase.Prepopulates? PrepopulateOverride { get; set; }
        public FindControlRequiredSearchParametersDto RequiredSearchParameters { get; set; }
        public string SearchText { get; set; }
        public bool ShowInactive { get; set; }
    }
}

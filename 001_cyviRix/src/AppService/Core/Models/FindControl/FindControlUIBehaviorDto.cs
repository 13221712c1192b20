/*
 * Describes a find control's UI setup: current and default column layouts, validation rules, an id
 * and an output-format flag.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlUIBehaviorDto
    {
        public FindControlColumnsConfigDto ColumnsConfig { get; set; }
        public FindControlColumnsConfigDto DefaultColumnsConfig { get; set; }
        public string Id { get; set; }
        /// <summary>
        /// Held as a string here, unlike the typed FindControlRequiredSearchParametersDto used in
        /// search requests.
        /// </summary>
        public string RequiredSearchParameters { get; set; }
        public bool UseGenericOutputFormat { get; set; }
        public FindControlValidationConfigDto ValidationConfig { get; set; }
    }
}

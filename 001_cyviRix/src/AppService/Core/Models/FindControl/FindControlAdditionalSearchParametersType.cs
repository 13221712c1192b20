/*
 * Search grouping kinds; numeric values run from And = 0 to ToSearch = 5 by position.
 */
namespace AppService.Core.Models.FindControl
{
    public enum FindControlAdditionalSearchParametersType
    {
        And,
        MultipleGrouped,
        None,
        Normal,
        OR,
        ToSearch
    }
}

/*
 * Numbers the sort handlers, and each value carries Description text; Undefined is zero.
 */
using System.ComponentModel;

namespace cyviRix.FrameworkBO.HomeDashboard.Sorting.Handlers
{
    public enum HsSortHandlerIdEnums
    {
        [Description("Undefined")]
        Undefined = 0,
        [Description("ListMisc")]
        ListMiscSortHandler = 1,
    }
}

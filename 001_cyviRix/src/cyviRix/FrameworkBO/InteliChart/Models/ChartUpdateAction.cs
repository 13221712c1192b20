/*
 * Actions on a chart update, numbered explicitly from Add as 0 to Remove as 5.
 */
namespace cyviRix.FrameworkBO.InteliChart.Models
{
    public enum ChartUpdateAction
    {
        Add = 0,
        Update = 1,
        Accept = 2,
        Reject = 3,
        Delete = 4,
        Remove = 5
    }
}

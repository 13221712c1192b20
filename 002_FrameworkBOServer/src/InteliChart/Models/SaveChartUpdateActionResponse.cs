/*
 * Reports whether a chart update action succeeded, with an error message.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveChartUpdateActionResponse
    {
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}

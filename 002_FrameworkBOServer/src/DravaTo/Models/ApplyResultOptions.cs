/*
 * Options for applying a result: diagnostic text, a processed flag that defaults to true, a
 * failure flag and error text.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class ApplyResultOptions
    {
        public string DiagnosticMessage { get; set; }
        public bool IsProcessed { get; set; } = true;
        public bool IsFailed { get; set; }
        public string Error { get; set; }
    }
}

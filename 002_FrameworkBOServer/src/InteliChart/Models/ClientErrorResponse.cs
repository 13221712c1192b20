/*
 * Holds an error code and its description as two strings with snake case names.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class ClientErrorResponse
    {
        public string error { get; set; }

        public string error_description { get; set; }
    }
}

/*
 * Pairs an error value with its description in two underscore-named fields.
 */
namespace FrameworkBO.Server.InteliChart.Models
{
    public class ErrorResultDto
    {
        public string error;
        public string error_description;
    }
}
